/*
 * Parses a seven-character gross-weight field. The text is first compared exactly with four
 * condition strings that the snapshot itself supplies, and a match is stored as display text only
 * and counts as success. Anything else must parse as an invariant-culture double, which sets both
 * GrossWeight and its display string. If it does not parse, the display becomes "Invalid" and the
 * handler fails.
 */
using System;
using System.Globalization;
using Core.Model;

namespace Core.Parsers.TokenHandlers
{
    public class GrossWeightHandler<T> : ITokenHandler<T> where T : IGrossWeight
    {
        private const int REQUIRED_MESSAGE_LENGTH = 7;
        private const string INVALID_WEIGHT_DISPLAY_STRING = "Invalid";

        public bool Handle(string message, T commandSnapshot)
        {
            // Condition strings are checked before numeric parsing, so a match never changes
            // GrossWeight itself; the comparison is ordinal and case-sensitive, so padding must
            // match too.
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

        private static bool IsGyroMotionCondition(string message, T commandSnapshot)
        {
            return string.Equals(commandSnapshot.GetGyroMotionWeightString(), message);
        }

        private static bool IsOverloadCondition(string message, T commandSnapshot)
        {
            return string.Equals(commandSnapshot.GetOverloadWeightString(), message);
        }

        private static bool IsUnderloadCondition(string message, T commandSnapshot)
        {
            return string.Equals(commandSnapshot.GetUnderloadWeightString(), message);
        }

        private static bool IsUnstableCondition(string message, T commandSnapshot)
        {
            return string.Equals(commandSnapshot.GetUnstableWeightString(), message);
        }

        private static bool WeightConditionHandler(string message, T commandSnapshot)
        {
            commandSnapshot.GrossWeightString = message;
            return true;
        }

        private static bool WeightHandler(string message, T commandSnapshot)
        {
            double weight;
            // NumberStyles.Float accepts surrounding spaces, a sign, a decimal point and an
            // exponent, so "  123.4" gives 123.4.
            if (!double.TryParse(message, NumberStyles.Float, CultureInfo.InvariantCulture, out weight))
            {
                commandSnapshot.GrossWeightString = INVALID_WEIGHT_DISPLAY_STRING;
                return false;
            }

            commandSnapshot.GrossWeight = weight;
            commandSnapshot.GrossWeightString = message;
            return true;
        }
    }
}
