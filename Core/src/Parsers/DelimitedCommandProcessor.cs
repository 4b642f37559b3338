/*
 * Parses one text message into a fresh command object of type T by splitting it on a single
 * delimiter character and handing the resulting tokens, in order, to the token handlers supplied
 * by a command pattern. ProcessMessage strips CR and LF, then rejects empty input and messages
 * with fewer non-empty tokens than there are handlers. It then runs the handlers one by one
 * against the same snapshot. The first handler that rejects its token stops the rest, and every
 * failure path logs its text at Info level and stores it in ErrorMessage.
 */
using Core.Parsers.CommandPatterns;
using Core.Parsers.TokenHandlers;
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Model;
using log4net;
using Microsoft.Practices.ObjectBuilder2;

namespace Core.Parsers
{
    public class DelimitedCommandProcessor<T> : ICommandProcessor<T> where T : ICommandBase, new()
    {
        private readonly ILog m_logger;
        private readonly char m_delimiter;
        private readonly IEnumerable<ITokenHandler<T>> m_tokenHandlers;

        /// <summary>
        /// Reads the handler list once, and a null or empty pattern throws here, so every later
        /// call can assume at least one handler and index tokens against it.
        /// </summary>
        public DelimitedCommandProcessor(ILog logger, ICommandPattern<T> commandPattern, char delimiter)
        {
            m_logger = logger;
            m_delimiter = delimiter;
            m_tokenHandlers = commandPattern.GetTokenHandlers();
            if (m_tokenHandlers == null || m_tokenHandlers.Count().Equals(0))
            {
                throw new ArgumentException("Empty command pattern");
            }
        }

        /// <summary>
        /// Every failure returns a new T rather than the partially filled snapshot, so callers only
        /// see handler-written fields when all handlers succeeded.
        /// </summary>
        public T ProcessMessage(string message)
        {
            var commandSnapshot = CreateEmptyCommandSnapshot();
            var conditionedMessage = ConditionMessage(message);
            if (IsEmptyMessage(conditionedMessage))
            {
                LogEmptyMessage();
                return commandSnapshot;
            }

            if (IsMessageTooSmall(conditionedMessage))
            {
                return commandSnapshot;
            }

            return ProcessConditionedMessage(commandSnapshot, conditionedMessage) ? commandSnapshot : CreateEmptyCommandSnapshot();
        }

        /// <summary>
        /// Holds the text of the most recent failure this instance logged; success paths do not
        /// assign it.
        /// </summary>
        public string ErrorMessage { get; private set; }

        private static string ConditionMessage(string message)
        {
            return message.Replace("\r", "").Replace("\n", "");
        }

        private static T CreateEmptyCommandSnapshot()
        {
            return new T();
        }

        private List<string> GetTokenData(string message)
        {
            // Empty tokens from adjacent, leading or trailing delimiters are dropped, e.g. with
            // ',' the text "A,,B,C," yields A, B and C.
            var tokenData = message.Split(new[] { m_delimiter }).AsEnumerable().ToList();
            tokenData.RemoveAll(x => x.Equals(""));
            return tokenData;
        }

        private static bool IsEmptyMessage(string conditionedMessage)
        {
            return string.IsNullOrEmpty(conditionedMessage);
        }

        private bool IsMessageTooSmall(string message)
        {
            var tokenData = GetTokenData(message);
            // Only a shortage fails: tokens beyond the handler count are allowed and are ignored
            // by ProcessConditionedMessage.
            var requiredTokenCount = m_tokenHandlers.Count();
            var actualTokenCount = tokenData.Count;
            if (requiredTokenCount > actualTokenCount)
            {
                LogMessageTooSmall(message, requiredTokenCount, actualTokenCount);
                return true;
            }
            return false;
        }

        private void LogEmptyMessage()
        {
            var errorMessage = "Command processor failure - received empty message";
            m_logger.Info(errorMessage);
            ErrorMessage = errorMessage;
        }

        private void LogMessageTooSmall(string message, int requiredTokenCount, int actualTokenCount)
        {
            var errorMessage = "Command processor failure - message too small" +
                               $" - (required {requiredTokenCount}, actual {actualTokenCount}) delimited tokens in message " +
                               $" - \"{message}\"";
            m_logger.Info(errorMessage);
            ErrorMessage = errorMessage;
        }

        private void LogTokenHandlerFailure(ITokenHandler<T> handler, string requiredMessage)
        {
            var errorMessage = $"Token handler failed - {handler.GetType()} - message \"{requiredMessage}\"";
            m_logger.Info(errorMessage);
            ErrorMessage = errorMessage;
        }

        private bool ProcessConditionedMessage(T commandSnapshot, string message)
        {
            var result = true;
            var tokenData = GetTokenData(message);

            // Handlers consume tokens front to back, and each token is removed once used. With
            // handlers H1, H2, H3 and tokens A, B, C, D, H1 gets A, H2 gets B, H3 gets C, and D is
            // unused. Tokens are still consumed after a failure, but ProcessTokenMessage then
            // skips the handlers.
            m_tokenHandlers.ForEach(
                handler =>
                {
                    var requiredMessage = tokenData.First();
                    result = ProcessTokenMessage(commandSnapshot, handler, result, requiredMessage);

                    tokenData.Remove(requiredMessage);
                });

            // IsValid is set on this snapshot even on failure, though ProcessMessage then discards
            // it.
            commandSnapshot.IsValid = result;

            return result;
        }

        private bool ProcessTokenMessage(T clsmSnapshot, ITokenHandler<T> handler, bool keepProcessing,
            string requiredMessage)
        {
            // Once an earlier handler has failed, later handlers are not called and no further
            // failure is logged.
            if (!keepProcessing)
            {
                return false;
            }

            keepProcessing = handler.Handle(requiredMessage, clsmSnapshot);

            if (!keepProcessing)
            {
                LogTokenHandlerFailure(handler, requiredMessage);
            }

            return keepProcessing;
        }
    }
}
