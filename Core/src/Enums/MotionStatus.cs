/*
 * Motion flag. M means in motion and a space means not. Unparsable displays as a space too.
 */
using Core.Common;

namespace Core.Enums
{
    public enum MotionStatus
    {
        [EnumDescription("Unparsable")] [EnumAbbreviation(" ")] [EnumParseValue("")] Unparsable,
        [EnumDescription("In Motion")] [EnumAbbreviation("M")] [EnumParseValue("M")] InMotion,
        [EnumDescription("Not In Motion")] [EnumAbbreviation(" ")] [EnumParseValue(" ")] NotInMotion
    }
}
