/*
 * Sends one lock-state query through the command dispatcher and returns the user message alongside
 * the parsed IsLocked value. A valid reply gives an empty message and the mapped enum, or
 * Unparsable if the reply does not map. An invalid reply gives the response's UserMessage and
 * Unparsable.
 */
using Core.Enums;
using Core.IO;
using Core.Model;
using Core.Parsers;
using System;
using System.Threading.Tasks;

namespace Core.Services.Indicator
{
    public class IsLockedRequester : IIsLockedRequester
    {
        /// <summary>
        /// Reply wait of 500 ms, the same as the forklift mode query.
        /// </summary>
        private const double TIMEOUT_MILLISECONDS = 500;

        private readonly ICommandDispatcher m_commandDispatcher;
        private readonly IEnumEvaluator<IsLocked> m_isLockedEnumEvaluator;

        public IsLockedRequester(ICommandDispatcher commandDispatcher, IEnumEvaluatorFactory enumEvaluatorFactory)
        {
            m_commandDispatcher = commandDispatcher;
            m_isLockedEnumEvaluator = enumEvaluatorFactory.Create<IsLocked>();
        }

        /// <summary>
        /// Item1 is the message and Item2 the state; IsLockedService reads only Item2.
        /// </summary>
        public async Task<(string, IsLocked)> GetAsync()
        {
            var request = CreateCommandRequest();
            var response = await m_commandDispatcher.EnqueueRequestAsync(request).ConfigureAwait(false);
            return response.IsValid
                ? (@"", m_isLockedEnumEvaluator.ParseEnum(response.ProcessedResponse, IsLocked.Unparsable))
                : (response.UserMessage, IsLocked.Unparsable);
        }

        private static CommandRequest CreateCommandRequest()
        {
            return new CommandRequest
            {
                CommandType = CommandType.IsLocked,
                CommandRequestType = CommandRequestType.GetTerminatedCommand,
                ResponseTimeout = TimeSpan.FromMilliseconds(TIMEOUT_MILLISECONDS)
            };
        }
    }
}
