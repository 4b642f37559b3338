/*
 * Pairs a command string with the token handlers that fill a T snapshot.
 */
namespace Core.Parsers.CommandPatterns {
    using System.Collections.Generic;

    using Core.Parsers.TokenHandlers;

    public interface ICommandPattern<in T> {

        IEnumerable<ITokenHandler<T>> GetTokenHandlers();

        string GetCommandString();
    }
}
