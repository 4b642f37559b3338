/*
 * Primary units in upper case, LB or KG. Unparsable displays as two spaces, which keeps the
 * two-character width.
 */
using Core.Common;

namespace Core.Enums
{
    public enum PrimaryUnits
    {
        [EnumDescription("Unparsable")] [EnumAbbreviation("  ")] [EnumParseValue("")] Unparsable,
        [EnumDescription("Pounds")] [EnumAbbreviation("LB")] [EnumParseValue("LB")] Pounds,
        [EnumDescription("Kilograms")] [EnumAbbreviation("KG")] [EnumParseValue("KG")] Kilograms
    }
}
