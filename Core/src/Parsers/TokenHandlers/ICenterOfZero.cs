/*
 * Lets a token handler store the parsed center-of-zero state.
 */
namespace Core.Parsers.TokenHandlers {

    using Core.Enums;

    public interface ICenterOfZero {

        CenterOfZero CenterOfZero { get; set; }
    }
}
