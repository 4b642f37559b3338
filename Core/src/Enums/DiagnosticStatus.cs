/*
 * Diagnostic status codes, each one character. For every member except Unparsable, the parse value
 * equals the abbreviation. A space means no error.
 */
using Core.Common;

namespace Core.Enums
{
    public enum DiagnosticStatus
    {
        /// <summary>
        /// Unparsable displays as I, the same letter that ScaleStatus uses for Invalid.
        /// </summary>
        [EnumDescription("Unparsable")] [EnumAbbreviation("I")] [EnumParseValue("")] Unparsable,
        [EnumDescription("No Error")] [EnumAbbreviation(" ")] [EnumParseValue(" ")] NoError,
        [EnumDescription("Cell Connection Event")] [EnumAbbreviation("C")] [EnumParseValue("C")] CellConnectionEvent,
        [EnumDescription("Power Supply Event")] [EnumAbbreviation("P")] [EnumParseValue("P")] PowerSupplyEvent,
        [EnumDescription("Excitation Event")] [EnumAbbreviation("E")] [EnumParseValue("E")] ExcitationEvent,
        [EnumDescription("Cell Underload Event")] [EnumAbbreviation("U")] [EnumParseValue("U")] CellUnderloadEvent,
        /// <summary>
        /// Overload uses V, since O is not among these codes.
        /// </summary>
        [EnumDescription("Cell Overload Event")] [EnumAbbreviation("V")] [EnumParseValue("V")] CellOverloadEvent,
        [EnumDescription("Zero Reference Event")] [EnumAbbreviation("R")] [EnumParseValue("R")] ZeroReferenceEvent,
        [EnumDescription("Cell Drift Event")] [EnumAbbreviation("D")] [EnumParseValue("D")] CellDriftEvent,
        [EnumDescription("Peak Noise Event")] [EnumAbbreviation("N")] [EnumParseValue("N")] PeakNoiseEvent,
        [EnumDescription("Cell Unbalanced Event")] [EnumAbbreviation("L")] [EnumParseValue("L")] CellUnbalancedEvent,
        /// <summary>
        /// An asterisk parses to UnknownEvent.
        /// </summary>
        [EnumDescription("Unknown Event")] [EnumAbbreviation("*")] [EnumParseValue("*")] UnknownEvent
    }
}
