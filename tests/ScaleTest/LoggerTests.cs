/*
 * Tests the file logger for one module: entries are appended and read back whole, and the file is
 * trimmed once it passes its size limit. Each test deletes the module's log file first and last,
 * so runs do not see each other's lines.
 */
using System.IO;
using ScaleTest.Logging;
using Xunit;

namespace Tests.ScaleTest
{
    [Collection("ScaleTest")]
    public class LoggerTests
    {
        private const string MODULE = "ScaleTestTests";
        /// <summary>
        /// A zero-width space, asserted as the final line of the log.
        /// </summary>
        private const string END_OF_TEST_MARKER = "\u200B";

        [Fact]
        public void EachResultIsAppendedToTheLog_AndReadBackWhole()
        {
            File.Delete(Logger.GetLogFilename(MODULE));
            using (var logger = new Logger(MODULE))
            {
                logger.Log("Single Weight Test Result: PASSED");
                logger.Log("Angle Test Result: WARNING");
            }

            // The Log Files tab reads the log through a new Logger, as LoadLogFileIntoViewer does.
            using var viewer = new Logger(MODULE);
            string[] lines = File.ReadAllLines(Logger.GetLogFilename(MODULE));

            Assert.Equal(File.ReadAllText(Logger.GetLogFilename(MODULE)), viewer.GetLogData());
            // Two entries give four lines: each entry on its own line, with the marker as the last
            // line.
            Assert.Equal(4, lines.Length);
            Assert.EndsWith(": Single Weight Test Result: PASSED", lines[0]);
            Assert.EndsWith(": Angle Test Result: WARNING", lines[2]);
            Assert.Equal(END_OF_TEST_MARKER, lines[3]);
            File.Delete(Logger.GetLogFilename(MODULE));
        }

        [Fact]
        public void ALogPastItsLimit_IsCutFromTheTop_ToWholeEntries()
        {
            File.Delete(Logger.GetLogFilename(MODULE));
            // Ten entries of about fifty characters would pass 300 bytes, so the size check below
            // holds only if older entries are cut.
            using var logger = new Logger(MODULE) { MaximumLogSizeInKB = 300 };
            for (int i = 0; i < 10; i++)
            {
                logger.Log("entry " + i + new string('.', 40));
            }

            string[] lines = File.ReadAllLines(Logger.GetLogFilename(MODULE));

            Assert.InRange(new FileInfo(Logger.GetLogFilename(MODULE)).Length, 1, 300);
            Assert.DoesNotContain(lines, l => l.Contains("entry 0."));
            Assert.Contains("entry 9.", lines[lines.Length - 2]);
            Assert.Equal(END_OF_TEST_MARKER, lines[lines.Length - 1]);
            File.Delete(Logger.GetLogFilename(MODULE));
        }
    }
}
