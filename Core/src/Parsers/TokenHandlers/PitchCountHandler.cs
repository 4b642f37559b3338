/*
 * Converts a seven-character signed count field into a pitch angle at 14 counts per degree and
 * formats it for display; unparsable counts show "INVLD" and fail.
 */
using Core.Model;

namespace Core.Parsers.TokenHandlers
{
    public class PitchCountHandler<T> : ITokenHandler<T> where T : IPitch
    {
        private const int COUNTS_PER_DEGREE = 14;
        private const int REQUIRED_MESSAGE_LENGTH = 7;
        private const string INVALID_DISPLAY_STRING = "INVLD";

        public bool Handle(string message, T commandSnapshot)
        {
            int pitchCount;
            if (!int.TryParse(message, out pitchCount))
            {
                commandSnapshot.PitchDisplayString = INVALID_DISPLAY_STRING;
                return false;
            }

            // Multiplying by 1.0 avoids integer division: 75 counts gives about 5.357 degrees,
            // shown as "  5.4", right-aligned to five characters with one decimal.
            var pitch = (1.0*pitchCount)/COUNTS_PER_DEGREE;

            commandSnapshot.PitchAngle = pitch;
            commandSnapshot.PitchDisplayString = $"{pitch,5:N1}";

            return true;
        }

        public int RequiredMessageLength()
        {
            return REQUIRED_MESSAGE_LENGTH;
        }
    }
}
