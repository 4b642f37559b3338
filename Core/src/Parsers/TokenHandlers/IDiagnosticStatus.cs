/*
 * Lets a token handler store the parsed diagnostic status.
 */
namespace Core.Parsers.TokenHandlers {

    using Core.Enums;

    public interface IDiagnosticStatus {

        DiagnosticStatus DiagnosticStatus { get; set; }
    }
}
