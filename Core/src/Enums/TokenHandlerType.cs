/*
 * Lists the token kinds a stream frame can hold. They range from blank-space fillers and a CRC-16
 * checksum to weight, unit and status fields.
 */
namespace Core.Enums
{
    public enum TokenHandlerType
    {
        BlankSpaceOne,
        BlankSpaceTwo,
        BlankSpaceFive,
        CenterOfZero,
        Crc16Checksum,
        DiagnosticStatus,
        InMotionWeight,
        LiveWeight,
        GrossWeight,
        MotionStatus,
        Pitch,
        PitchCount,
        Roll,
        RollCount,
        ScaleErrorStatus,
        SerialNumber,
        Units,
        WeighMode,
        CaptureMode,
        LiveWeightWithUnits,
        GrossWeightWithUnits,
        NtepStatus,
        ForkliftModeToken
    }
}
