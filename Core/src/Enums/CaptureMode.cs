/*
 * Capture mode codes. Each parse value equals its abbreviation, one letter per mode: L for live, W
 * for acquired and C for in-motion weight.
 */
using Core.Common;

namespace Core.Enums
{
    public enum CaptureMode
    {
        [EnumDescription("Unparsable")] [EnumAbbreviation("")] [EnumParseValue("")] Unparsable,
        [EnumDescription("Live Weight")] [EnumAbbreviation("L")] [EnumParseValue("L")] LiveWeight,
        [EnumDescription("Acquired Weight")] [EnumAbbreviation("W")] [EnumParseValue("W")] AcquiredWeight,
        [EnumDescription("In-Motion Weight")] [EnumAbbreviation("C")] [EnumParseValue("C")] InMotionWeight
    }
}
