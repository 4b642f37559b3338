/*
 * Lets a token handler store the parsed scale error status.
 */
namespace Core.Parsers.TokenHandlers {

    using Core.Enums;

    public interface IScaleErrorStatus {

        ScaleErrorStatus ScaleErrorStatus { get; set; }
    }
}
