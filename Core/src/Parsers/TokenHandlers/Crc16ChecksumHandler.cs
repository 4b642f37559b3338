/*
 * Accepts a four-character field as a CRC-16 checksum when it parses as hexadecimal, and stores
 * the text itself, not its numeric value, on the snapshot.
 */
using System.Globalization;
using Core.Model;

namespace Core.Parsers.TokenHandlers
{
    public class Crc16ChecksumHandler<T> : ITokenHandler<T> where T : ICrc16Checksum
    {
        private const int REQUIRED_MESSAGE_LENGTH = 4;

        public bool Handle(string message, T commandSnapshot)
        {
            // On failure the checksum is cleared; e.g. "1A2F" passes while "XYZ1" fails.
            if (!IsValidCrc16Checksum(message))
            {
                commandSnapshot.Crc16Checksum = "";
                return false;
            }

            commandSnapshot.Crc16Checksum = message;
            return true;
        }

        public int RequiredMessageLength()
        {
            return REQUIRED_MESSAGE_LENGTH;
        }

        private static bool IsValidCrc16Checksum(string message)
        {
            int checksum;
            return int.TryParse(message, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out checksum);
        }
    }
}
