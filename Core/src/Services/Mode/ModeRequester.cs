/*
 * Reads the active mode, lists the available modes and sets a new mode, each as one terminated
 * command through the command dispatcher. Every call returns the response's UserMessage, paired
 * with the processed reply for reads, without checking IsValid, so callers decide what a message
 * means.
 */
using Core.IO;
using Core.Model;
using Core.Services.Indicator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Core.Services.Mode
{
    public class ModeRequester : IModeRequester
    {
        /// <summary>
        /// Reads wait 500 ms for a reply; sets wait 6000 ms.
        /// </summary>
        private const double TIMEOUT_MILLISECONDS = 500;
        private const double SET_COMMAND_TIMEOUT = 6000;

        private readonly ICommandDispatcher m_commandDispatcher;

        public ModeRequester(ICommandDispatcher commandDispatcher)
        {
            m_commandDispatcher = commandDispatcher;
        }

        public async Task<(string, string)> GetModeAsync()
        {
            var request = CreateCommandRequest(CommandType.Mode);
            var response = await m_commandDispatcher.EnqueueRequestAsync(request).ConfigureAwait(false);
            return (response.UserMessage, response.ProcessedResponse);
        }

        public async Task<(string, IList<string>)> GetModesAsync()
        {
            var command = CreateCommandRequest(CommandType.Modes);
            var response = await m_commandDispatcher.EnqueueRequestAsync(command).ConfigureAwait(false);
            // Modes are parsed even when the response is invalid.
            var modes = ParseModes(response.ProcessedResponse);
            return (response.UserMessage, modes);
        }

        /// <summary>
        /// Returns only the dispatcher's UserMessage; a set yields no processed reply.
        /// </summary>
        public async Task<string> SetModeAsync(string setValue)
        {
            var command = CreateCommandRequest(CommandType.Mode, setValue);
            var response = await m_commandDispatcher.EnqueueRequestAsync(command).ConfigureAwait(false);
            return response.UserMessage;
        }

        private static CommandRequest CreateCommandRequest(CommandType commandType)
        {
            return new CommandRequest
            {
                CommandType = commandType,
                CommandRequestType = CommandRequestType.GetTerminatedCommand,
                ResponseTimeout = TimeSpan.FromMilliseconds(TIMEOUT_MILLISECONDS)
            };
        }

        /// <summary>
        /// Overload for writes: a set-type command that carries the new mode as SetValue and uses
        /// the longer timeout.
        /// </summary>
        private static CommandRequest CreateCommandRequest(CommandType commandType, string setValue)
        {
            return new CommandRequest
            {
                CommandType = commandType,
                CommandRequestType = CommandRequestType.SetTerminatedCommand,
                SetValue = setValue,
                ResponseTimeout = TimeSpan.FromMilliseconds(SET_COMMAND_TIMEOUT)
            };
        }

        /// <summary>
        /// Splits the pipe-separated reply and drops blank or whitespace-only entries, so "A||B| "
        /// gives ["A", "B"] and "" gives an empty list.
        /// </summary>
        private static IList<string> ParseModes(string data)
        {
            return data.Split('|').Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
        }
    }
}
