/*
 * Parses part of a message into a T snapshot, returning a bool and the message length it requires.
 */
namespace Core.Parsers.TokenHandlers {

    public interface ITokenHandler<in T> {

        bool Handle(string message, T commandSnapshot);

        int RequiredMessageLength();
    }
}
