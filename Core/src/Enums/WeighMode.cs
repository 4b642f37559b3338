/*
 * Weigh mode letters: G for gross and N for net.
 */
using Core.Common;

namespace Core.Enums
{
    public enum WeighMode
    {
        [EnumDescription("Unparsable")] [EnumAbbreviation(" ")] [EnumParseValue("")] Unparsable,
        [EnumDescription("Gross")] [EnumAbbreviation("G")] [EnumParseValue("G")] Gross,
        [EnumDescription("Net")] [EnumAbbreviation("N")] [EnumParseValue("N")] Net
    }
}
