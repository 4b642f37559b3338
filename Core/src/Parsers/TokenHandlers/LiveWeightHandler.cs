/*
 * Parses a seven-character live-weight field in the same way as the gross-weight handler. Exact
 * matches against the snapshot's overload, underload, unstable and gyro-motion strings are kept
 * only as LiveWeightString and succeed, leaving LiveWeight as it was. Other text must parse as an
 * invariant-culture double. Success sets both the value and the raw text, and failure shows
 * "Invalid" and returns false.
 */
using System;
using System.Globalization;
using Core.Model;

namespace Core.Parsers.TokenHandlers
{
    public class LiveWeightHandler<T> : ITokenHandler<T> where T : ILiveWeight
    {
        private const int REQUIRED_MESSAGE_LENGTH = 7;
        private const string INVALID_WEIGHT_DISPLAY_STRING = "Invalid";

        public bool Handle(string message, T commandSnapshot)
        {
            // The four condition checks run first and short-circuit on the first match; because
            // each comparison is ordinal and case-sensitive, text that differs in padding or case
            // falls through to numeric parsing.
            if (IsOverloadCondition(message, commandSnapshot) ||
                IsUnderloadCondition(message, commandSnapshot) ||
                IsUnstableCondition(message, commandSnapshot) ||
                IsGyroMotionCondition(message, commandSnapshot))
            {
                return WeightConditionHandler(message, commandSnapshot);
            }
            return WeightHandler(message, commandSnapshot);
        }

        public int RequiredMessageLength()
        {
            return REQUIRED_MESSAGE_LENGTH;
        }

        private static bool WeightHandler(string message, T commandSnapshot)
        {
            double weight;
            // Surrounding spaces, a sign and a decimal point are accepted, so " -12.50" yields
            // -12.5, while a comma decimal separator fails under the invariant culture.
            if (!double.TryParse(message, NumberStyles.Float, CultureInfo.InvariantCulture, out weight))
            {
                commandSnapshot.LiveWeightString = INVALID_WEIGHT_DISPLAY_STRING;
                return false;
            }

            commandSnapshot.LiveWeight = weight;
            commandSnapshot.LiveWeightString = message;
            return true;
        }

        private static bool WeightConditionHandler(string message, T commandSnapshot)
        {
            commandSnapshot.LiveWeightString = message;
            return true;
        }

        private static bool IsUnstableCondition(string message, T commandSnapshot)
        {
            return string.Equals(commandSnapshot.GetUnstableWeightString(), message);
        }

        private static bool IsUnderloadCondition(string message, T commandSnapshot)
        {
            return string.Equals(commandSnapshot.GetUnderloadWeightString(), message);
        }

        private static bool IsOverloadCondition(string message, T commandSnapshot)
        {
            return string.Equals(commandSnapshot.GetOverloadWeightString(), message);
        }

        private static bool IsGyroMotionCondition(string message, T commandSnapshot)
        {
            return string.Equals(commandSnapshot.GetGyroMotionWeightString(), message);
        }
    }
}
