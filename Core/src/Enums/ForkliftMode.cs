/*
 * Forklift mode tokens spelled as whole words, STATIC or IM, unlike the single letters in
 * ForkliftModeToken.
 */
using Core.Common;

namespace Core.Enums
{
    public enum ForkliftMode
    {
        [EnumDescription("Unparsable")] [EnumAbbreviation("Unparsable")] [EnumParseValue("")] Unparsable,
        [EnumDescription("Static")] [EnumAbbreviation("STATIC")] [EnumParseValue("STATIC")] Static,
        [EnumDescription("In Motion")] [EnumAbbreviation("IM")] [EnumParseValue("IM")] InMotion
    }
}
