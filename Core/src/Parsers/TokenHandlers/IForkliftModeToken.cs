/*
 * Holds the forklift mode as a parsed token value, an enum separate from ForkliftMode.
 */
namespace Core.Parsers.TokenHandlers {

    using Core.Enums;

    public interface IForkliftModeToken {

        ForkliftModeToken ForkliftModeToken { get; set; }
    }
}
