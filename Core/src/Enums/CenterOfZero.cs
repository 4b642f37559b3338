/*
 * Center-of-zero flag. Z marks center of zero and a space marks its absence. Unparsable also
 * displays as a space.
 */
using Core.Common;

namespace Core.Enums
{
    public enum CenterOfZero
    {
        [EnumDescription("Unparsable")] [EnumAbbreviation(" ")] [EnumParseValue("")] Unparsable,
        [EnumDescription("Not Center Of Zero")] [EnumAbbreviation(" ")] [EnumParseValue(" ")] NotCenterOfZero,
        [EnumDescription("Center Of Zero")] [EnumAbbreviation("Z")] [EnumParseValue("Z")] CenterOfZero
    }
}
