/*
 * Combines the command base with the token-handler property interfaces, so one snapshot object can
 * receive each parsed field of a message.
 */
namespace Core.Model {
    using Core.Parsers.TokenHandlers;

    public interface IClsmSnapshot :

        ICommandBase,

        ICenterOfZero,
        ICrc16Checksum,
        IDiagnosticStatus,
        IInMotionWeight,
        ILiveWeight,
        IWeightConditions,
        IMotionStatus,
        IPitch,
        IRoll,
        IScaleErrorStatus,
        ISerialNumber,
        IUnits,
        IWeighMode,
        ICaptureMode,
        INtepStatus,
        IForkliftModeToken,
        IGrossWeight {

        /// <summary>
        /// Reports whether the snapshot's current values allow it to be printed; the rule belongs
        /// to the implementing class.
        /// </summary>
        bool IsPrintable();
    }
}
