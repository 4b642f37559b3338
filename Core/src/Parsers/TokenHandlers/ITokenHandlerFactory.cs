/*
 * Maps a TokenHandlerType value to a handler that writes into T.
 */
namespace Core.Parsers.TokenHandlers {

    using Core.Enums;

    public interface ITokenHandlerFactory<in T> {
        ITokenHandler<T> Create(TokenHandlerType tokenHandlerType);
    }
}
