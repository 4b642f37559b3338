using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using iQube2FirmwareUpdate;
using iQube2FirmwareUpdate.Messages;
using iQube2FirmwareUpdate.Services;
using log4net;
using Xunit;

namespace Tests.FirmwareUpdate
{
    /// <summary>
    /// The firmware update run (connect, erase, program, verify) through FirmwareUpdateService and the
    /// FlashMagic stand-in. MainWindowViewModel is left out: its constructor lists the ports through
    /// WPF's Application.Current, which does not load here.
    /// </summary>
    public class FirmwareUpdateTests
    {
        // Opening /dev/ptmx opens a new pseudo-terminal: a serial port that opens without a device.
        private const string PortThatOpens = "/dev/ptmx";

        private static string WriteHexFile(params string[] records)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".hex");
            File.WriteAllLines(path, records);
            return path;
        }

        private static (List<string> Statuses, ProgrammingCompleteMessage Complete) Run(IMessenger messenger, Action run)
        {
            var statuses = new List<string>();
            ProgrammingCompleteMessage complete = null;
            var listener = new object();
            messenger.Register<ProgrammingStatusChangeMessage>(listener, msg => statuses.Add(msg.Content));
            messenger.Register<ProgrammingCompleteMessage>(listener, msg => complete = msg);
            try
            {
                run();
            }
            finally
            {
                messenger.Unregister(listener);
            }
            return (statuses, complete);
        }

        [Fact]
        public void ProgramDevice_FromTheContainer_ErasesProgramsAndVerifiesTheFileAtTheChosenPortAndRate()
        {
            // 4 bytes at 0x100 (block 0), then 2 bytes at 0x10000 (block 16) after an extended linear address.
            var file = WriteHexFile(":0401000001020304F1", ":020000040001F9", ":020000000506F3", ":00000001FF");
            var service = Bootstrapper.Initialize().GetInstance<IFirmwareUpdateService>();

            var (statuses, complete) = Run(Messenger.Default, () => service.ProgramDevice(PortThatOpens, 57600, file));

            Assert.True(complete.Status, complete.Exception?.Message);
            Assert.Null(complete.Exception);
            Assert.Equal(new[] { "Trying to connect to device...", "Connected at 57600 baud" }, statuses.Take(2));
            Assert.Equal(Enumerable.Range(0, 128).Select(block => $"Erasing block: {block}"), statuses.Skip(2).Take(128));
            Assert.Equal(new[]
            {
                "Device Erased...", "Programming block: 0", "Programming block: 16", "Programming Complete, Verifying...",
                "Verifying block: 0", "Verifying block: 16", "Verification Complete..."
            }, statuses.Skip(130));
        }

        [Theory]
        // A data record whose checksum does not match: nothing is programmed.
        [InlineData(PortThatOpens, new[] { ":020000000103FB", ":00000001FF" }, "Device Erased...")]
        // A port that cannot be opened: nothing after the connect.
        [InlineData("/dev/no-such-port", new[] { ":020000000102FB", ":00000001FF" }, "Trying to connect to device...")]
        // Two records on one address: flash keeps 0x0F AND 0xF0, so the first record fails to verify.
        [InlineData(PortThatOpens, new[] { ":010000000FF0", ":01000000F00F", ":00000001FF" }, "Verifying block: 0")]
        public void ProgramDevice_StopsAtTheFailedStep_AndReportsNoSuccess(string port, string[] records, string lastStatus)
        {
            var messenger = new Messenger();
            var service = new FirmwareUpdateService(LogManager.GetLogger(typeof(FirmwareUpdateTests)), messenger);

            var (statuses, complete) = Run(messenger, () => service.ProgramDevice(port, 230400, WriteHexFile(records)));

            Assert.False(complete.Status);
            Assert.NotNull(complete.Exception);
            Assert.Equal(lastStatus, statuses.Last());
        }
    }
}
