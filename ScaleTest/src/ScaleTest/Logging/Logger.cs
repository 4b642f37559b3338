using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;

namespace ScaleTest.Logging
{
    /// <summary>
    /// Appends timestamped entries to a shared log file and keeps it under a size limit, with a
    /// named mutex serializing access across processes.
    /// </summary>
    public class Logger : IDisposable
    {
        public bool Enabled;
        public bool RestrictLogSize;
        /// <summary>
        /// Compared against the file length in bytes and against a count of characters when
        /// trimming.
        /// </summary>
        public int MaximumLogSizeInKB;

        private string filename;
        private Mutex mutex;

        /// <summary>
        /// Written on its own line after every entry; trimming cuts back to the last such line.
        /// </summary>
        private const string END_OF_TEST_MARKER = "\u200B";
        private bool disposedValue;

        public Logger(string module)
		{
            filename = GetLogFilename(module);
            SetLogEnabled();
            SetRestrictLogSize();
            SetMaximumLogSize();
            // The fixed name makes every Logger in every process share one mutex.
            mutex = new Mutex(false, "{D7CAC82D-D6EE-48F7-9571-19FB47A6FDF4}");
        }

        private void SetLogEnabled()
        {
            try
            {
                // Any value other than "on", case-insensitive, disables logging; a settings
                // failure enables it.
                Enabled = Properties.Settings.Default.Log.ToLower() == "on";
            }
            catch
            {
                Enabled = true;
            }
        }

        private void SetRestrictLogSize()
        {
            try
            {
                // Any value other than "yes" lifts the size limit; a settings failure keeps it.
                RestrictLogSize = Properties.Settings.Default.RestrictLogSize.ToLower() == "yes";
            }
            catch
            {
                RestrictLogSize = true;
            }
        }

        private void SetMaximumLogSize()
        {
            try
            {
                MaximumLogSizeInKB = Properties.Settings.Default.MaximumLogSize;
            }
            catch
            {
                // The default is 5,242,880, in the same unit the size check uses.
                MaximumLogSizeInKB = 5 * 1024 * 1024;
            }
        }

        // example: <CommonApplicationData>\<company>\<module>\Logs\<module>.Log.txt
        public static string GetLogFilename(string module)
        {
            // VISTA: C:\ProgramData
            // XP: C:\Documents and Settings\All Users\Application Data
            string initialFilename = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            initialFilename = Path.Combine(initialFilename, "DrasaTor");
            initialFilename = Path.Combine(initialFilename, module);
            initialFilename = Path.Combine(initialFilename, "Logs");

            if (!Directory.Exists(initialFilename))
            {
                // CreateDirectory also builds any missing parent folders.
                Directory.CreateDirectory(initialFilename);
            }

            return Path.Combine(initialFilename, module + ".Log.txt");
        }

        public void Log(string message)
        {
            try
            {
                if (Enabled)
                {
                    // If the mutex is not free within 750 ms, the entry is dropped rather than
                    // blocking the caller.
                    if (mutex.WaitOne(750))
                    {
                        try
                        {
                            using (StreamWriter file = new StreamWriter(filename, true))
                            {
                                // write something like "01/01/2012 10:00:30 - log text" and then terminate with a line containing a single 0x200B
                                // unicode Zero Width Space
                                // this is a marker that means that this is the end of the most recent test
                                // this marker can occur multiple times in the file
                                string prepend = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt") + ": ";
                                file.WriteLine(prepend + message);
                                file.WriteLine(END_OF_TEST_MARKER);
                            }

                            // check size
                            if (RestrictLogSize)
                            {
                                if (IsFileTooLarge())
                                {
                                    // Trimming happens while the mutex is held, so no other writer
                                    // sees a half-rewritten file.
                                    TrimFile();
                                }
                            }
                        }
                        finally
                        {
                            // Runs whether or not an exception occurs above.
                            mutex.ReleaseMutex();
                        }
                    }
                }
            }
            catch
            {
                // not logging is no big deal
            }
        }

        // returns the entire log as a single string
        // the entire file must be read because we scan the file for markers that tell us what is and is not the most recent test
        public string GetLogData()
        {
            if (Enabled)
            {
                // If the mutex is not free within 750 ms, the error text is returned as if the
                // read had failed.
                if (mutex.WaitOne(750))
                {
                    try
                    {
                        using (StreamReader reader = new StreamReader(filename))
                        {
                            // The finally block releases the mutex even after this early return.
                            return reader.ReadToEnd();
                        }
                    }
                    catch
                    {
                        // a failed read falls through to the error text
                    }
                    finally
                    {
                        mutex.ReleaseMutex();
                    }
                }
            }

            return "Error reading log file.";
        }

        private bool IsFileTooLarge()
        {
            // check file size, see if we need to trim anything
            FileInfo info = new FileInfo(filename);
            // Length is in bytes.
            return info.Length > MaximumLogSizeInKB;
        }

        private void TrimFile()
        {
            List<string> lines = ReadContentWhileTrimming();
            WriteTrimmedContent(lines);
        }

        private List<string> ReadContentWhileTrimming()
        {
            List<string> lines = new List<string>();

            using (StreamReader reader = new StreamReader(filename))
            {
                long currentSize = 0;

                // we want to trim the log down to ~80% of maximum
                long limit = (long)(MaximumLogSizeInKB * 0.8);

                string text = reader.ReadLine();

                while (text != null)
                {
                    lines.Add(text);
                    // Counts characters without line breaks, so the rewritten file ends up
                    // somewhat larger than this count.
                    currentSize += text.Length;

                    // trim top
                    if (RestrictLogSize)
                    {
                        if (currentSize > limit)
                        {
                            // Drops the oldest lines first until the running total is back under
                            // the limit.
                            do
                            {
                                currentSize -= lines[0].Length;
                                lines.RemoveAt(0); // remove oldest entries

                            } while (currentSize > limit);
                        }
                    }

                    text = reader.ReadLine();
                }
            }

            return lines;
        }

        private void WriteTrimmedContent(List<string> lines)
        {
            using (StreamWriter file = new StreamWriter(filename, false))
            {
                // find the start of the most recent run, lines with an END_OF_TEST_MARKER
                // search from the end backwards and cut off if we find some other marker

                // start at the end of file
                int index = lines.Count - 1;

                // Lines after the last marker are not written back, so the file always ends on a
                // complete entry.
                for (var i = lines.Count - 1; i >= 0; i--)
                {
                    if (lines[i] == END_OF_TEST_MARKER)
                    {
                        // found a marker, write to here
                        index = i;
                        break;
                    }
                }

                for (int i = 0; i <= index; i++)
                {
                    file.WriteLine(lines[i]);
                }
            }
        }

        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Close does not release a mutex held by this thread; Log and GetLogData
                    // release it themselves.
                    mutex.Close();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }
        #endregion
    }
}
