/*
 * NTEP mode flag parsed from one letter: T for NTEP mode, X for not.
 */
using Core.Common;

namespace Core.Enums
{
    public enum NtepStatus
    {
        [EnumDescription("Unparsable")] [EnumAbbreviation(" ")] [EnumParseValue("")] Unparsable,
        [EnumDescription("NTEP Mode")] [EnumAbbreviation("T")] [EnumParseValue("T")] Ntep,
        [EnumDescription("Not NTEP Mode")] [EnumAbbreviation("X")] [EnumParseValue("X")] NotNtep
    }
}
