/*
 * Sends PassCalc commands through the command dispatcher. One method reads a seed with a
 * terminated get command, and the other writes a password with a terminated set command that
 * carries the password as its set value. Both requests use a 500 millisecond response timeout and
 * pass back the user message the dispatcher reports.
 */
using System;
using System.Threading.Tasks;
using Core.IO;
using Core.Model;

namespace Core.Services.Indicator
{
    public class PassCalcRequester : IPassCalcRequester
    {
        private readonly ICommandDispatcher m_commandDispatcher;

        public PassCalcRequester(ICommandDispatcher commandDispatcher)
        {
            m_commandDispatcher = commandDispatcher;
        }

        /// <summary>
        /// The seed is the processed response, not the unprocessed one, and it is returned together
        /// with the dispatcher's user message.
        /// </summary>
        public async Task<(string UserMessage, string Response)> GetSeedAsync()
        {
            var commandRequest = CreateCommandRequest(CommandType.PassCalc);
            var response = await m_commandDispatcher.EnqueueRequestAsync(commandRequest).ConfigureAwait(false);
            return (response.UserMessage, response.ProcessedResponse);
        }

        /// <summary>
        /// Only the user message is returned; the response body of the set command is not passed
        /// back.
        /// </summary>
        public async Task<string> SetPasswordAsync(string password)
        {
            var commandRequest = CreateCommandRequest(CommandType.PassCalc, password);
            var response = await m_commandDispatcher.EnqueueRequestAsync(commandRequest).ConfigureAwait(false);
            return response.UserMessage;
        }

        private static CommandRequest CreateCommandRequest(CommandType commandType)
        {
            return new CommandRequest
            {
                CommandType = commandType,
                CommandRequestType = CommandRequestType.GetTerminatedCommand,
                ResponseTimeout = TimeSpan.FromMilliseconds(500d),
            };
        }

        private static CommandRequest CreateCommandRequest(CommandType commandType, string setValue)
        {
            return new CommandRequest
            {
                CommandType = commandType,
                SetValue = setValue,
                CommandRequestType = CommandRequestType.SetTerminatedCommand,
                ResponseTimeout =
                    TimeSpan.FromMilliseconds(500d),
            };
        }
    }
}
