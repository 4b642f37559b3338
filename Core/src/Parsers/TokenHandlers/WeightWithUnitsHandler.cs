/*
 * Splits one combined field into a weight part and a units part and hands each part to its own
 * inner handler. This lets a layout treat a weight and its units as a single token whose length is
 * the sum of both parts plus one separator.
 */
using Core.Enums;
using Core.Model;

namespace Core.Parsers.TokenHandlers
{
    public class WeightWithUnitsHandler<T> : ITokenHandler<T>
    {
        /// <summary>
        /// Width of the separator between weight and units; that character is skipped and never
        /// checked.
        /// </summary>
        private const int NUMBER_OF_SPACES = 1;

        private readonly ITokenHandler<T> m_unitsTokenHandler;
        private readonly ITokenHandler<T> m_weightTokenHandler;

        public WeightWithUnitsHandler(ITokenHandler<T> weightTokenHandler, ITokenHandler<T> unitsTokenHandler)
        {
            m_weightTokenHandler = weightTokenHandler;
            m_unitsTokenHandler = unitsTokenHandler;
        }

        /// <summary>
        /// Requires the exact combined length, then runs the weight handler first and the units
        /// handler only if the weight succeeded. Example with a weight handler that needs 7
        /// characters: the message must be 10 long, characters 0-6 go to the weight handler,
        /// character 7 is skipped, and characters 8-9 go to the units handler.
        /// </summary>
        public bool Handle(string message, T commandSnapshot)
        {
            // The message must not be null, because its Length is read directly.
            if (!IsValidMessageLength(message))
            {
                return false;
            }

            var weight = GetWeightMessage(message);
            var units = GetUnitsMessage(message);

            var success = m_weightTokenHandler.Handle(weight, commandSnapshot);
            if (success)
            {
                success = m_unitsTokenHandler.Handle(units, commandSnapshot);
            }

            return success;
        }

        public int RequiredMessageLength()
        {
            return m_weightTokenHandler.RequiredMessageLength() + NUMBER_OF_SPACES + m_unitsTokenHandler.RequiredMessageLength();
        }

        private string GetUnitsMessage(string message)
        {
            // The units part is everything after the weight and the separator; the earlier length
            // check guarantees it is exactly the units handler's length.
            var startPos = m_weightTokenHandler.RequiredMessageLength() + NUMBER_OF_SPACES;
            return message.Substring(startPos);
        }

        private string GetWeightMessage(string message)
        {
            var substringLength = m_weightTokenHandler.RequiredMessageLength();
            return message.Substring(0, substringLength);
        }

        private bool IsValidMessageLength(string message)
        {
            // Same sum as RequiredMessageLength. Rejecting any other length here keeps both
            // Substring calls in range.
            var reqLen = m_weightTokenHandler.RequiredMessageLength() + NUMBER_OF_SPACES + m_unitsTokenHandler.RequiredMessageLength();
            return message.Length == reqLen;
        }
    }
}
