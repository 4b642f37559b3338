/*
 * Checks a six-character serial-number field and stores it on the snapshot.
 */
using System.Globalization;

namespace Core.Parsers.TokenHandlers
{
    public class SerialNumberHandler<T> : ITokenHandler<T> where T: ISerialNumber
    {
        private const int REQUIRED_MESSAGE_LENGTH = 6;

        /// <summary>
        /// Accepts the text only if int.TryParse succeeds with leading white space allowed. For
        /// example, "  1234" is stored as-is, spaces included, while "12 34", "1234 ", "-12345" and
        /// null all fail. On failure the serial number is reset to an empty string and false is
        /// returned.
        /// </summary>
        public bool Handle(string message, T commandSnapshot)
        {
            if (!IsIntegerValue(message))
            {
                commandSnapshot.ScaleSerialNumber = "";
                return false;
            }
            commandSnapshot.ScaleSerialNumber = message;
            return true;
        }

        public int RequiredMessageLength()
        {
            return REQUIRED_MESSAGE_LENGTH;
        }

        private static bool IsIntegerValue(string message)
        {
            int temp;
            return int.TryParse(message, NumberStyles.AllowLeadingWhite, CultureInfo.InvariantCulture, out temp);
        }
    }
}
