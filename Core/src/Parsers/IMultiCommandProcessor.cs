/*
 * Turns one message into a T result; unlike ICommandProcessor, it exposes no error message.
 */
namespace Core.Parsers {

    using Core.Model;

    public interface IMultiCommandProcessor<out T> where T : ICommandBase, new() {

        T ProcessMessage(string message);
    }
}
