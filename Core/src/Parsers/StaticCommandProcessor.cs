/*
 * Parses a fixed-width message into a fresh T by slicing it into consecutive fields whose widths
 * come from each token handler's RequiredMessageLength, in pattern order. A message is rejected
 * before slicing when it is null, empty or shorter than the sum of those widths. Characters past
 * that sum are ignored. Each slice goes to its handler, and the first rejection stops later
 * handlers, records ErrorMessage and yields a fresh T.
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
    // NOTE: This was primarily intended to support static byte strings in messages
    // from load cells, but could be used for any other protocols that
    // have static byte lengths for the fields in messages.

    public class StaticCommandProcessor<T> : ICommandProcessor<T> where T : ICommandBase, new()
    {
        private readonly ILog m_logger;
        private readonly IEnumerable<ITokenHandler<T>> m_tokenHandlers;

        /// <summary>
        /// A null or empty pattern throws, so the width sum and slicing always have at least one
        /// handler.
        /// </summary>
        public StaticCommandProcessor(ILog logger, ICommandPattern<T> commandPattern)
        {
            m_logger = logger;
            m_tokenHandlers = commandPattern.GetTokenHandlers();
            if (m_tokenHandlers == null || m_tokenHandlers.Count().Equals(0))
            {
                throw new ArgumentException("Empty command pattern");
            }
        }

        public T ProcessMessage(string message)
        {
            var commandSnapshot = CreateEmptyCommandSnapshot();

            if (!IsValidMessage(message))
            {
                return commandSnapshot;
            }

            var conditionedMessage = ConditionValidMessage(message);

            return ProcessConditionedMessage(commandSnapshot, conditionedMessage)
                ? commandSnapshot : CreateEmptyCommandSnapshot();
        }

        public string ErrorMessage { get; private set; }

        /// <summary>
        /// The appended text keeps the string longer than the last field: string.Remove(n) throws
        /// when n is not less than the length, so without padding a message exactly as long as the
        /// required sum would fail on its last field.
        /// </summary>
        private static string ConditionValidMessage(string message)
        {
            return $"{message}" +
                   "requiredForCharacterRemovalProcess";
        }

        private static T CreateEmptyCommandSnapshot()
        {
            return new T();
        }

        private int GetRequiredLength()
        {
            // Example: handler widths 1, 7 and 1 give a required length of 9.
            return m_tokenHandlers.Select(x => x.RequiredMessageLength()).Sum();
        }

        private bool IsValidMessage(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                LogEmptyMessage();
                return false;
            }

            var requiredLength = GetRequiredLength();
            // No CR or LF stripping happens here, so such characters count toward the length and
            // the field positions.
            if (requiredLength > message.Length)
            {
                LogMessageTooSmall(message, requiredLength, message.Length);
                return false;
            }

            return true;
        }

        private void LogEmptyMessage()
        {
            var errorMessage = "Command processor failure - received empty message";
            m_logger.Info(errorMessage);
            ErrorMessage = errorMessage;
        }

        private void LogMessageTooSmall(string message, int requiredLength, int actualLength)
        {
            var errorMessage = "Command processor failure - message too small" +
                               $" - required length ({requiredLength})" +
                               $" - actual length ({actualLength})" +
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

        private bool ProcessConditionedMessage(T clsmSnapshot, string conditionedMessage)
        {
            var result = true;
            var remainingMessage = conditionedMessage;

            // Example with widths 1 and 7 and message "A 1234.5": the first handler gets "A" and
            // the remainder becomes " 1234.5" plus the padding, so the second gets " 1234.5".
            // Slicing continues after a failure, but the handlers are skipped.
            m_tokenHandlers.ForEach(
                handler =>
                {
                    var tokenLength = handler.RequiredMessageLength();
                    var requiredMessage = remainingMessage.Remove(tokenLength);
                    remainingMessage = remainingMessage.Substring(tokenLength);

                    result = ProcessTokenMessage(clsmSnapshot, handler, result, requiredMessage);
                });

            clsmSnapshot.IsValid = result;

            return result;
        }

        private bool ProcessTokenMessage(T clsmSnapshot, ITokenHandler<T> handler, bool result,
            string requiredMessage)
        {
            if (!result)
            {
                return false;
            }

            result = handler.Handle(requiredMessage, clsmSnapshot);

            if (!result)
            {
                LogTokenHandlerFailure(handler, requiredMessage);
            }

            return result;
        }
    }
}
