/*
 * Lets a token handler store the scale serial number text.
 */
namespace Core.Parsers.TokenHandlers {

    public interface ISerialNumber {

        string ScaleSerialNumber { get; set; }
    }
}
