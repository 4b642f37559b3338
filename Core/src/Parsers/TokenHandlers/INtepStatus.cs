/*
 * Lets a token handler store the parsed NTEP status.
 */
namespace Core.Parsers.TokenHandlers {

    using Core.Enums;

    public interface INtepStatus {

        NtepStatus NtepStatus { get; set; }
    }
}
