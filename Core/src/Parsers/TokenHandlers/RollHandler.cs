/*
 * Reads a five-character roll field already in degrees as an invariant-culture double. On success
 * the angle and the unchanged text are stored. Otherwise the display becomes "INVLD" and the
 * handler fails, leaving RollAngle as it was.
 */
using System.Globalization;
using Core.Model;

namespace Core.Parsers.TokenHandlers
{
    public class RollHandler<T> : ITokenHandler<T> where T : IRoll
    {
        private const int REQUIRED_MESSAGE_LENGTH = 5;
        private const string INVALID_DISPLAY_STRING = "INVLD";

        public bool Handle(string message, T commandSnapshot)
        {
            double roll;
            if (!double.TryParse(message, NumberStyles.Float, CultureInfo.InvariantCulture, out roll))
            {
                commandSnapshot.RollDisplayString = INVALID_DISPLAY_STRING;
                return false;
            }

            commandSnapshot.RollAngle = roll;
            commandSnapshot.RollDisplayString = message;
            return true;
        }

        public int RequiredMessageLength()
        {
            return REQUIRED_MESSAGE_LENGTH;
        }
    }
}
