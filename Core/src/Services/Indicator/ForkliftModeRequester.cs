/*
 * Sends one forklift mode query through the command dispatcher and turns the reply into a
 * ForkliftMode. An invalid response and a reply the enum evaluator cannot map both come back as
 * ForkliftMode.Unparsable, which ForkliftModeService treats as no answer.
 */
using Core.Enums;
using Core.IO;
using Core.Model;
using Core.Parsers;
using System;
using System.Threading.Tasks;

namespace Core.Services.Indicator
{
    public class ForkliftModeRequester : IForkliftModeRequester
    {
        /// <summary>
        /// Reply wait of 500 ms, converted to a TimeSpan in CreateCommandRequest.
        /// </summary>
        private const double TIMEOUT_MILLISECONDS = 500;

        private readonly ICommandDispatcher m_commandDispatcher;
        private readonly IEnumEvaluator<ForkliftMode> m_forkliftModeEvaluator;

        public ForkliftModeRequester(ICommandDispatcher commandDispatcher, IEnumEvaluatorFactory enumEvaluatorFactory)
        {
            m_commandDispatcher = commandDispatcher;
            m_forkliftModeEvaluator = enumEvaluatorFactory.Create<ForkliftMode>();
        }

        public async Task<ForkliftMode> GetAsync()
        {
            var request = CreateCommandRequest();
            var response = await m_commandDispatcher.EnqueueRequestAsync(request).ConfigureAwait(false);
            return response.IsValid
                ? m_forkliftModeEvaluator.ParseEnum(response.ProcessedResponse, ForkliftMode.Unparsable)
                : ForkliftMode.Unparsable;
        }

        private static CommandRequest CreateCommandRequest()
        {
            // A get-type terminated command with no SetValue, so it only reads the current mode.
            return new CommandRequest
            {
                CommandType = CommandType.ForkliftMode,
                CommandRequestType = CommandRequestType.GetTerminatedCommand,
                ResponseTimeout = TimeSpan.FromMilliseconds(TIMEOUT_MILLISECONDS)
            };
        }
    }
}
