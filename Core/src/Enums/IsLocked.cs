/*
 * Lock state parsed from YES or NO. Unlocked displays as Pro instead of echoing the parsed text.
 */
using Core.Common;

namespace Core.Enums
{
    public enum IsLocked
    {
        [EnumDescription("Unparsable")] [EnumAbbreviation("Unparsable")] [EnumParseValue("")] Unparsable,
        [EnumDescription("Device is Locked")] [EnumAbbreviation("")] [EnumParseValue("YES")] Yes,
        [EnumDescription("Device is Unlocked")] [EnumAbbreviation("Pro")] [EnumParseValue("NO")] No
    }
}
