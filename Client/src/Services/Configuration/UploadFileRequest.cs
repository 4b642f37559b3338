/*
 * Describes one upload. The defaults make each callback a no-op and never cancel, so callers only
 * set the members they need.
 */
using System;

namespace Client.Services.Configuration
{
    public class UploadFileRequest
    {
        public UploadFileRequest()
        {
            FilePath = string.Empty;
            SetProgress = x => { };
            SetProgressMessage = x => { };
            IsCanceled = () => false;
        }

        public string FilePath { get; set; }
        public Func<bool> IsCanceled { get; set; }
        public Action<double> SetProgress { get; set; }
        public Action<string> SetProgressMessage { get; set; }
    }
}
