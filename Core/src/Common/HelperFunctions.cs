/*
 * Makes line endings and framing bytes visible for logs by replacing CR, LF, and the control
 * characters 2 and 3 with bracketed tags.
 */
using System;

namespace Core.Common
{
    public static class HelperFunctions
    {
        public static string ReplaceSpecialCharacters(string data)
        {
            // The chained Replace calls need a non-null data string.
            return data.Replace("\r", "<CR>").Replace("\n", "<LF>").Replace(((char) 2).ToString(), "<STX>")
                .Replace(((char) 3).ToString(), "<ETX>");
        }
    }
}
