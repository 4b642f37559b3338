/*
 * Parses a ten-character in-motion weight field. Text that equals the snapshot's no-weight
 * condition string is shown as "No Weight" without setting InMotionWeight. Otherwise the first
 * seven characters must parse as an invariant-culture double, and the remaining three are not
 * read. Null, short or unparsable input sets the display text to "Invalid" and fails.
 */
using System;
using System.Globalization;
using Core.Model;

namespace Core.Parsers.TokenHandlers
{
    public class InMotionWeightHandler<T> : ITokenHandler<T> where T : IInMotionWeight
    {
        private const int REQUIRED_MESSAGE_LENGTH = 10;
        private const int NUMERICAL_WEIGHT_DATA_START_INDEX = 0;
        private const int NUMERICAL_WEIGHT_DATA_LENGTH = 7;
        private const string NO_WEIGHT_CONDITION_DISPLAY_STRING = "No Weight";
        private const string INVALID_WEIGHT_DISPLAY_STRING = "Invalid";

        public bool Handle(string message, T commandSnapshot)
        {
            if (IsValidMessage(message))
            {
                if (!IsNoWeightCondition(message, commandSnapshot))
                {
                    return WeightHandler(message, commandSnapshot);
                }

                return NoWeightConditionHandler(commandSnapshot);
            }

            commandSnapshot.InMotionWeightString = INVALID_WEIGHT_DISPLAY_STRING;
            return false;
        }

        private static bool IsValidMessage(string message)
        {
            // Text of ten or more characters passes, so the Substring(0, 7) below always has
            // enough characters.
            return message != null && !(message.Length < REQUIRED_MESSAGE_LENGTH);
        }

        public int RequiredMessageLength()
        {
            return REQUIRED_MESSAGE_LENGTH;
        }

        private static bool NoWeightConditionHandler(T commandSnapshot)
        {
            commandSnapshot.InMotionWeightString = NO_WEIGHT_CONDITION_DISPLAY_STRING;
            return true;
        }

        private static bool WeightHandler(string message, T commandSnapshot)
        {
            // Example: "0001234ABC" takes "0001234", stores 1234 and shows "0001234" as the
            // display text.
            var nominalWeightString = GetWeightString(message);
            double weight;
            if (!double.TryParse(nominalWeightString, NumberStyles.Float, CultureInfo.InvariantCulture, out weight))
            {
                commandSnapshot.InMotionWeightString = INVALID_WEIGHT_DISPLAY_STRING;
                return false;
            }

            commandSnapshot.InMotionWeight = weight;
            commandSnapshot.InMotionWeightString = nominalWeightString;
            return true;
        }

        private static string GetWeightString(string message)
        {
            return message.Substring(NUMERICAL_WEIGHT_DATA_START_INDEX, NUMERICAL_WEIGHT_DATA_LENGTH);
        }

        private static bool IsNoWeightCondition(string message, T commandSnapshot)
        {
            // Exact ordinal comparison with the whole field, not just the seven-character slice.
            return string.Equals(commandSnapshot.GetNoWeightConditionString(), message);
        }
    }
}
