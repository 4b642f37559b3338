/*
 * Reads a five-character pitch field already in degrees as an invariant-culture double; the angle
 * and the raw text are stored, and unparsable text shows "INVLD" and fails.
 */
using System.Globalization;
using Core.Model;

namespace Core.Parsers.TokenHandlers
{
    public class PitchHandler<T> : ITokenHandler<T> where T : IPitch
    {
        private const int REQUIRED_MESSAGE_LENGTH = 5;
        private const string INVALID_DISPLAY_STRING = "INVLD";

        public bool Handle(string message, T commandSnapshot)
        {
            double pitch;
            if (!double.TryParse(message, NumberStyles.Float, CultureInfo.InvariantCulture, out pitch))
            {
                commandSnapshot.PitchDisplayString = INVALID_DISPLAY_STRING;
                return false;
            }

            commandSnapshot.PitchAngle = pitch;
            // The display keeps the received text, including any padding, rather than reformatting
            // the number.
            commandSnapshot.PitchDisplayString = message;
            return true;
        }

        public int RequiredMessageLength()
        {
            return REQUIRED_MESSAGE_LENGTH;
        }
    }
}
