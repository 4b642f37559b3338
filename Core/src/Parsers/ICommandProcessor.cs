/*
 * Turns a message string into a T command result and exposes an error message.
 */
namespace Core.Parsers {

    using Core.Model;

    public interface ICommandProcessor<out T> where T : ICommandBase {

        string ErrorMessage { get; }

        T ProcessMessage(string message);
    }
}
