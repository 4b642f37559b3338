/*
 * Lets a token handler store the parsed weigh mode.
 */
namespace Core.Parsers.TokenHandlers {

    using Core.Enums;

    public interface IWeighMode {

        WeighMode WeighMode { get; set; }
    }
}
