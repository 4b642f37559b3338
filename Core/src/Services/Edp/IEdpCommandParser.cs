/*
 * Splits a user request into a message for the user and a command request.
 */
namespace Core.Services.Edp {

    using Core.Model.Edp;

    public interface IEdpCommandParser {

        (string UserMessage, IEdpCommandRequest CommandRequest) Parse(string userRequest);
    }
}
