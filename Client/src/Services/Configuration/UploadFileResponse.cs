/*
 * Result of an upload. It starts invalid, with an empty line list and message, so error paths only
 * set the fields that differ.
 */
using Client.Files;
using System.Collections.Generic;

namespace Client.Services.Configuration
{
    public sealed class UploadFileResponse
    {
        public UploadFileResponse()
        {
            IsValid = false;
            FileReadLines = new List<FileReadLine>();
            UserMessage = string.Empty;
        }

        public IList<FileReadLine> FileReadLines { get; set; }
        public bool IsValid { get; set; }
        public string UserMessage { get; set; }
    }
}
