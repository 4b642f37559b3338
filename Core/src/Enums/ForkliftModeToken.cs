/*
 * Single-letter forklift mode tokens: S is static and M is in motion.
 */
using Core.Common;

namespace Core.Enums
{
    public enum ForkliftModeToken
    {
        [EnumDescription("Unparsable")] [EnumAbbreviation("")] [EnumParseValue("")] Unparsable,
        [EnumDescription("Static")] [EnumAbbreviation("S")] [EnumParseValue("S")] Static,
        [EnumDescription("In Motion")] [EnumAbbreviation("M")] [EnumParseValue("M")] InMotion
    }
}
