/*
 * Turns a raw response string, or a prior response, into a CommandResponse.
 */
namespace Core.IO
{
    public interface ICommandResponseEvaluator
    {
        CommandResponse Process(string response);

        CommandResponse ProcessResponse(CommandResponse commandResponse);
    }
}
