/*
 * Overall scale status as one character. A space means valid.
 */
using Core.Common;

namespace Core.Enums
{
    public enum ScaleStatus
    {
        /// <summary>
        /// Unparsable displays as I, the same as Invalid, so the two cannot be told apart on
        /// screen.
        /// </summary>
        [EnumDescription("Unparsable")] [EnumAbbreviation("I")] [EnumParseValue("")] Unparsable,
        [EnumDescription("Valid")] [EnumAbbreviation(" ")] [EnumParseValue(" ")] Valid,
        [EnumDescription("Invalid")] [EnumAbbreviation("I")] [EnumParseValue("I")] Invalid,
        [EnumDescription("Overload")] [EnumAbbreviation("O")] [EnumParseValue("O")] Overload,
        [EnumDescription("Motion")] [EnumAbbreviation("M")] [EnumParseValue("M")] Motion,
        [EnumDescription("Center of Zero")] [EnumAbbreviation("Z")] [EnumParseValue("Z")] CenterOfZero
    }
}
