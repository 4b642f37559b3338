/*
 * Turns a seven-character roll count into degrees at 14 counts per degree, storing the angle and a
 * five-wide, one-decimal display string; unparsable counts show "INVLD" and fail.
 */
using Core.Model;

namespace Core.Parsers.TokenHandlers
{
    public class RollCountHandler<T> : ITokenHandler<T> where T : IRoll
    {
        private const int COUNTS_PER_DEGREE = 14;
        private const int REQUIRED_MESSAGE_LENGTH = 7;
        private const string INVALID_DISPLAY_STRING = "INVLD";

        public bool Handle(string message, T commandSnapshot)
        {
            int rollCount;
            if (!int.TryParse(message, out rollCount))
            {
                commandSnapshot.RollDisplayString = INVALID_DISPLAY_STRING;
                return false;
            }

            // Example: -70 counts gives exactly -5.0 degrees, displayed as " -5.0".
            var roll = (1.0*rollCount)/COUNTS_PER_DEGREE;

            commandSnapshot.RollAngle = roll;
            commandSnapshot.RollDisplayString = $"{roll,5:N1}";

            return true;
        }

        public int RequiredMessageLength()
        {
            return REQUIRED_MESSAGE_LENGTH;
        }
    }
}
