/*
 * Flat, fully settable set of display-ready values for an indicator view: formatted strings,
 * visibility and enable flags, and booleans describing modes and conditions. Because every member
 * has a setter, one component can fill it while a view model reads from it.
 */
namespace Core.Model {

    using Core.Enums;

    public interface IIndicatorViewModelData {

        string CapacityCountBy { get; set; }

        DeviceType DeviceType { get; set; }

        string DiagnosticStatusAbbreviation { get; set; }

        string DiagnosticStatusDescription { get; set; }

        bool EnableDiagnosticClearButton { get; set; }

        bool EnableUnits { get; set; }

        ForkliftMode ForkliftMode { get; set; }

        /// <summary>
        /// Display text for the forklift mode is held apart from the ForkliftMode value, so both
        /// must be set for the view to stay consistent.
        /// </summary>
        string ForkliftModeDisplayString { get; set; }

        bool IsAngleCondition { get; set; }

        bool IsCenterOfZero { get; set; }

        /// <summary>
        /// Gross and net weigh mode are two separate flags; nothing in this interface stops both,
        /// or neither, from being true.
        /// </summary>
        bool IsGrossWeighMode { get; set; }

        bool IsInMotionClearButtonVisible { get; set; }

        /// <summary>
        /// The in-motion and static forklift flags sit beside ForkliftMode as independent booleans,
        /// so callers keep the three in step.
        /// </summary>
        bool IsInMotionForkliftMode { get; set; }

        IsLocked IsLocked { get; set; }

        bool IsNetWeighMode { get; set; }

        bool IsPrintable { get; set; }

        bool IsPrintButtonVisible { get; set; }

        bool IsStableWeight { get; set; }

        bool IsStaticForkliftMode { get; set; }

        bool IsZeroButtonVisible { get; set; }

        string NtepCertificate { get; set; }

        string PitchDisplayString { get; set; }

        string RollDisplayString { get; set; }

        string ScaleSerialNumber { get; set; }

        string Units { get; set; }

        /// <summary>
        /// The heading and the value of the main weight display are set separately.
        /// </summary>
        string WeightDisplayHeading { get; set; }

        string WeightDisplayString { get; set; }
    }
}
