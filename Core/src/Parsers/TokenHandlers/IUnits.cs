/*
 * Lets a token handler store the parsed units.
 */
namespace Core.Parsers.TokenHandlers {

    using Core.Enums;

    public interface IUnits {

        Units Units { get; set; }
    }
}
