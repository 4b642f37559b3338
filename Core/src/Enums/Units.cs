/*
 * Weight units. Every parse value is two characters, so metric tons is padded with a leading
 * space. Unparsable displays as two spaces.
 */
using Core.Common;

namespace Core.Enums
{
    public enum Units
    {
        [EnumDescription("Unparsable")] [EnumAbbreviation("  ")] [EnumParseValue("")] Unparsable,
        [EnumDescription("Pound")] [EnumAbbreviation("lb")] [EnumParseValue("lb")] Pounds,
        [EnumDescription("Kilogram")] [EnumAbbreviation("kg")] [EnumParseValue("kg")] Kilograms,
        [EnumDescription("Short Ton")] [EnumAbbreviation("tn")] [EnumParseValue("tn")] ShortTons,
        [EnumDescription("Metric Ton")] [EnumAbbreviation(" t")] [EnumParseValue(" t")] MetricTons
    }
}
