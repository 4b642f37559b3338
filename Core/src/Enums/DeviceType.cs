/*
 * Junction box device types. These carry only descriptions and abbreviations, with no parse
 * values.
 */
using Core.Common;

namespace Core.Enums
{
    public enum DeviceType
    {
        [EnumDescription("Unknown Device")] [EnumAbbreviation("Unknown Device")] Unparsable,
        [EnumDescription("CLS-IM Gray JBox")] [EnumAbbreviation("Gray JBox")] GrayJBox,
        [EnumDescription("CLS-M Red JBox")] [EnumAbbreviation("Red JBox")] RedJBox
    }
}
