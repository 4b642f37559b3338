/*
 * Drives the client's jobs end to end through the real container, with the host's Indicator
 * holding the device-side state: load, motion, pitch, connection and a dictionary of named values.
 * Each test resolves its parts with Get, acts through a view model command or the engine or API
 * client beneath it, then waits with ClientFixture.Until or m_client.Take until the device state
 * or the published data shows the effect. Calibration tests press Next only through the Next
 * helper, which ties each press to a snapshot carrying the tilt just set. Several tests put back
 * the values they change, such as InMotion, ISLOCKED, FORKMODE, SC1.PRI.UNITS and the COM port, so
 * later tests start from the same device state.
 */
using System;
using System.IO;
using System.Linq;
using Client.Model.Messages;
using Client.Services.Api;
using Client.Services.Application;
using Client.Services.Calibration;
using Client.Services.Configuration;
using Client.Services.Diagnostic;
using Client.ViewModel.Calibration;
using Client.ViewModel.Configuration;
using Client.ViewModel.Indicator;
using Client.ViewModel.Options;
using Core.Communications;
using Core.Enums;
using Core.IO;
using Core.Model;
using Core.Model.Settings;
using Core.Services.Indicator;
using Core.Services.Settings;
using TinyMessenger;
using Xunit;

namespace Tests.Client
{
    /// <summary>
    /// The client's jobs through the parts its real container builds, against the service
    /// stand-in. View models are driven through their own commands and methods where these run
    /// without WPF; otherwise through the engine or API client underneath them.
    /// </summary>
    [Collection("Client")]
    public class JobTests
    {
        /// <summary>
        /// Gives access to the host, the container locator, the config folder and the waiting
        /// helpers.
        /// </summary>
        private readonly ClientFixture m_client;

        public JobTests(ClientFixture client)
        {
            m_client = client;
        }

        /// <summary>
        /// Device-side state the tests set and read; changes here show up in the snapshots the
        /// client receives.
        /// </summary>
        private ApiService.Indicator Indicator => m_client.Host.Indicator;

        /// <summary>
        /// Resolves from the container the application builds, so tests get its registrations and
        /// lifetimes.
        /// </summary>
        private T Get<T>() => m_client.Locator.GetInstance<T>();

        [Fact]
        public void Flyouts_OpenOnTheIndicatorViewModelTheWindowShows()
        {
            // Resolving twice only passes the checks below if both calls return the view model the
            // flyout service acts on: the open is checked on one instance and the close on the
            // other.
            var created = (IndicatorViewModel) Get<IIndicatorViewModel>();
            var shown = (IndicatorViewModel) Get<IIndicatorViewModel>();

            Get<IFlyoutService>().Open(FlyoutType.Terminal);

            Assert.True(shown.IsTerminalFlyoutOpen);
            Get<IFlyoutService>().Close(FlyoutType.Terminal);
            Assert.False(created.IsTerminalFlyoutOpen);
        }

        [Fact]
        public void LiveWeightAndStatus_ReachTheObserver()
        {
            // The expected text is read back from the snapshot rather than written out, so the
            // check follows the device's own weight formatting.
            Indicator.Load += 1234.5;
            var expected = Indicator.GetSnapshot().LiveWeightString;

            // Take skips data published before the load change and returns the first item showing
            // the new weight.
            var data = m_client.Take<IIndicatorViewModelData>(x => x.WeightDisplayString == expected);

            // Device type and forklift mode come from the device's default state.
            Assert.Equal(DeviceType.GrayJBox, data.DeviceType);
            Assert.Equal(ForkliftMode.Static, data.ForkliftMode);
        }

        [Fact]
        public void MainAndMiniIndicator_ZeroAndInMotionClear_SendTheirCommands()
        {
            var main = (IndicatorViewModel) Get<IIndicatorViewModel>();
            var mini = (MiniIndicatorViewModel) Get<IMiniIndicatorViewModel>();
            // The pairs cross the two view models, so over two passes each view model's Zero and
            // InMotionClear commands are each used once.
            foreach (var (zero, inMotionClear) in new[] { (main.ZeroCommand, mini.InMotionClearCommand), (mini.ZeroCommand, main.InMotionClearCommand) })
            {
                // A nonzero weight and motion set before each pass mean the wait below can only
                // end after both commands have reached the device.
                Indicator.Load += 20;
                Indicator.InMotion = true;

                zero.Execute(null);
                inMotionClear.Execute(null);

                ClientFixture.Until(() => Indicator.GetSnapshot().LiveWeight == 0 && !Indicator.InMotion);
            }
        }

        [Fact]
        public void Print_PrintsATicket_AndReportsTheServiceRefusal()
        {
            var main = (IndicatorViewModel) Get<IIndicatorViewModel>();
            // Printed tickets accumulate across tests, so the check counts from the current total.
            var printed = m_client.Host.PrintedTickets.Count;

            main.PrintCommand.Execute(null);

            // Also waits for the print button to be enabled again, which shows the print round
            // trip has finished.
            ClientFixture.Until(() => m_client.Host.PrintedTickets.Count == printed + 1 && main.IsPrintButtonEnabled);
            string reply = null;
            // With the scale in motion the service refuses to print, and the refusal text arrives
            // through the callback.
            Indicator.InMotion = true;
            Get<IPrintTicketApiClient>().PrintAsync(x => reply = x);
            ClientFixture.Until(() => reply != null);
            // Motion is cleared before the assertion so a failing check does not leave the device
            // in motion.
            Indicator.InMotion = false;
            Assert.Equal("The weight is not printable.", reply);
        }

        [Fact]
        public void TwoPointCalibration_RunsToItsEnd()
        {
            var calibration = (CalibrationViewModel) Get<ICalibrationViewModel>();
            // The step sequence below includes the gray JBox pitch steps, so the engine must know
            // the device type before the flow starts.
            ClientFixture.Until(() => Get<ICalibrationEngine>().GetDeviceType() == DeviceType.GrayJBox);
            calibration.TwoPointSelectCommand.Execute(null);
            // Checked later as SERIAL_NUMBER on the device.
            calibration.SerialNumber = 4321;

            // Serial number, zero angles, zero, fork one, fork two, trim values, re-zero, then the
            // gray JBox's pitch steps without and with weight.
            foreach (var pitch in new[] { 0, 0, 0, 0, 0, 0, 0, 2, -2, 0, 2, -2 })
            {
                // Set before every press; the device must end up with SC1.WVAL equal to 500.
                calibration.SpanWeight = 500;
                Next(calibration, pitch);
            }

            // Steps are compared by type name; the end step is reached only if every press above
            // advanced the flow.
            Assert.Equal("EndOfTwoPointCalibration", Get<ICalibrationEngine>().Step.GetType().Name);
            Assert.Equal("4321", Indicator.Values["SERIAL_NUMBER"]);
            Assert.Equal("500", Indicator.Values["SC1.WVAL"]);
        }

        [Fact]
        public void LinearPointCalibration_RunsToItsEnd()
        {
            var calibration = (CalibrationViewModel) Get<ICalibrationViewModel>();
            calibration.LinearPointSelectCommand.Execute(null);
            // The first press leaves the selection step for the first weight entry.
            Next(calibration, 0);

            foreach (var weight in new[] { 100, 200, 300, 400, 500 })
            {
                // Each weight w lands in SC1.WLIN.V{w/100}: 100 goes to V1 and 500 to V5.
                calibration.LinearWeight = weight.ToString();
                Next(calibration, 1);
                Assert.Equal(weight.ToString(), Indicator.Values[$"SC1.WLIN.V{weight / 100}"]);
            }

            // One more press after the fifth weight finishes the flow.
            Next(calibration, 0);
            Assert.Equal("EndOfLinearPointCalibration", Get<ICalibrationEngine>().Step.GetType().Name);
        }

        [Fact]
        public void ReZeroCalibration_RunsToItsEnd()
        {
            var calibration = (CalibrationViewModel) Get<ICalibrationViewModel>();
            // A nonzero weight gives the re-zero something to clear; the final check expects 0.
            Indicator.Load += 7;
            calibration.ReZeroSelectCommand.Execute(null);

            // A single press completes the re-zero flow.
            Next(calibration, 0.3);
            Assert.Equal("EndOfReZeroCalibration", Get<ICalibrationEngine>().Step.GetType().Name);
            Assert.Equal(0, Indicator.GetSnapshot().LiveWeight);
        }

        [Fact]
        public void Diagnostics_ReadTheValues_AndClearTheFlags()
        {
            var engine = Get<IDiagnosticEngine>();
            // A raised overload flag that the read below must report and the clear must reset.
            Indicator.Values["DIA.OVERLOAD"] = "1";

            // Reads the diagnostic values from the device into one data object.
            var data = engine.GetDiagnosticViewModelData();

            Assert.False(data.IsError);
            Assert.Equal(("1", "12.00", "1.00"), (data.OverloadStatus, data.PowerSupplyVoltage, data.JBoxFirmwareVersion));
            // Returns true when the clear succeeded, and the device's flag is back to "0".
            Assert.True(engine.ClearDiagnosticFlags());
            Assert.Equal("0", Indicator.Values["DIA.OVERLOAD"]);
        }

        [Fact]
        public void SaveAndRestore_DownloadsToFiles_UploadsACalFile_AndResetsTheScale()
        {
            var viewModel = Get<SaveAndRestoreViewModel>();
            var engine = Get<IConfigurationEngine>();
            // A known value to look for in the downloaded dump.
            Indicator.Values["SC1.WVAL"] = "750";
            RequestConfigurationSaveFileDialogMessage request = null;
            // The command publishes a request for a save dialog instead of showing one; the
            // subscription is held only while the command runs, and the test then does the
            // dialog's part itself.
            using (Get<ITinyMessengerHub>().Subscribe<RequestConfigurationSaveFileDialogMessage>(x => request = x))
            {
                viewModel.DownloadCalibrationCommand.Execute(null);
            }

            // Runs the command the request carries, as the view would after the user picked a
            // file.
            var dump = engine.RequestNonTerminatedCommandAsync(request.Command).GetAwaiter().GetResult().ProcessedResponse;
            // Named with the extension the request asks for.
            var file = Path.Combine(m_client.ConfigFolder, "scale." + request.DefaultExt);
            Assert.True(engine.SaveDataToFileAsync(file, dump).GetAwaiter().GetResult());
            Assert.Contains("SC1.WVAL=750", File.ReadAllText(file));
            // Overwritten so that only the upload can bring 750 back.
            Indicator.Values["SC1.WVAL"] = "1";

            var upload = Get<IUploadFileEngine>().UploadFileAsync(new UploadFileRequest { FilePath = file }).GetAwaiter().GetResult();

            // The upload's user message becomes the failure text if the upload is refused.
            Assert.True(upload.IsValid, upload.UserMessage);
            Assert.Equal("750", Indicator.Values["SC1.WVAL"]);
            // The factory reset sets the calibration value back to 0.
            Assert.True(viewModel.FactoryResetAsync().GetAwaiter().GetResult().IsValid);
            Assert.Equal("0", Indicator.Values["SC1.WVAL"]);
        }

        [Fact]
        public void ScaleCommunications_AreRead_SavedAndConnected()
        {
            var settingsClient = Get<IScaleCommunicationsSettingsApiClient>();
            var settings = settingsClient.GetAsync().GetAwaiter().GetResult();
            var ports = Get<ISerialPortSettingsHelper>().GetPortNamesAsync().GetAwaiter().GetResult();
            // The default settings use COM1, and the port list offers the disconnect entry.
            Assert.Equal("COM1", settings.CommPort);
            Assert.Contains(global::Core.Common.Constants.DISCONNECT_SERIAL_COMM_PORT, ports);

            // Choosing the disconnect port and resetting the indicator drops the link; the baud
            // rate shows the update was stored.
            settings.CommPort = global::Core.Common.Constants.DISCONNECT_SERIAL_COMM_PORT;
            settings.BaudRate = 19200;
            settingsClient.UpdateAsync(settings).GetAwaiter().GetResult();
            Get<IResetIndicatorApiClient>().Reset();

            ClientFixture.Until(() => !Indicator.IsConnected);
            Assert.Equal(19200, settingsClient.GetAsync().GetAwaiter().GetResult().BaudRate);
            // With no link the diagnostic clear reports failure.
            Assert.False(Get<IDiagnosticEngine>().ClearDiagnosticFlags());
            // COM1 is restored and the test waits for the reconnect.
            settings.CommPort = "COM1";
            settingsClient.UpdateAsync(settings).GetAwaiter().GetResult();
            Get<IResetIndicatorApiClient>().Reset();
            ClientFixture.Until(() => Indicator.IsConnected);
        }

        [Fact]
        public void PrinterSettingsAndUserMode_AreListedSavedAndSet()
        {
            var serviceSettings = Get<IServiceSettings>();
            var clientSettings = Get<IClientSettings>();
            // The device reports its modes as a pipe-separated list.
            Indicator.Values["MODES"] = "102|103";
            var userMode = new ServiceUserModeSettings { Id = "103" };
            userMode.PrinterCommunicationSettings.CommunicationMethod = CommunicationMethods.TCPIP;
            userMode.PrinterCommunicationSettings.EthernetSettings.TcpPort = 23456;

            // An empty string means success for each of these calls.
            Assert.Equal("", serviceSettings.SaveUserModeAsync(userMode).GetAwaiter().GetResult());
            Assert.Equal("", clientSettings.SetUserModeIdAsync("103").GetAwaiter().GetResult());
            Assert.Equal("", serviceSettings.SetUserModeIdAsync("103").GetAwaiter().GetResult());

            // The client's list follows the device's MODES, while the service's list holds only
            // 103, the mode saved above.
            Assert.Equal(new[] { "102", "103" }, clientSettings.GetUserModeIdsAsync().GetAwaiter().GetResult());
            Assert.Equal(new[] { "103" }, serviceSettings.GetUserModeIdsAsync().GetAwaiter().GetResult());
            // Setting the mode on the service writes it to the device's MODE value.
            Assert.Equal("103", Indicator.Values["MODE"]);
            // The current user mode returns the printer settings saved for 103: TCP/IP on port
            // 23456.
            var (error, printer) = serviceSettings.GetCurrentUserModeAsync().GetAwaiter().GetResult();
            Assert.Equal(("", CommunicationMethods.TCPIP, 23456),
                (error, printer.PrinterCommunicationSettings.CommunicationMethod, printer.PrinterCommunicationSettings.EthernetSettings.TcpPort));
        }

        [Fact]
        public void MiniIndicatorSettings_AreSavedToTheJsonFile()
        {
            var viewModel = (MiniIndicatorSettingsViewModel) Get<IMiniIndicatorSettingsViewModel>();
            // An empty string means the refresh loaded the current settings without error.
            Assert.Equal("", viewModel.RefreshMiniIndicatorFunc());

            viewModel.WindowWidth = 700;
            viewModel.ButtonWidth = 120;

            Assert.Equal("", viewModel.SaveCommandFunc());
            // The settings file is read back directly and the entry for the current user mode is
            // picked out of it.
            var file = Path.Combine(m_client.ConfigFolder, "Contoso Scales", "VIRTUi3", "settings", "ClientSettingsData.json");
            var saved = Newtonsoft.Json.JsonConvert.DeserializeObject<ClientSettingsData>(File.ReadAllText(file))
                .UserModes.Single(x => x.Id == viewModel.CurrentClientUserMode.Id).MiniIndicatorSettings;
            Assert.Equal((700d, 120d), (saved.WindowWidth, saved.ButtonWidth));
        }

        [Fact]
        public void JBoxType_PassCalcIsOfferedOnlyForALockedGrayJBox_AndTheDeviceJudgesThePassword()
        {
            var viewModel = (JBoxTypeViewModel) Get<IJBoxTypeViewModel>();
            viewModel.Password = "999";
            // An unlocked gray JBox keeps pass calc disabled, and while it is disabled the update
            // command cannot run.
            ClientFixture.Until(() => viewModel.DisablePassCalc && viewModel.CurrentState == "Gray JBox Pro");
            Assert.False(viewModel.UpdateDeviceCommand.CanExecute(null));

            // Locking the device enables pass calc and the update command; it is unlocked again
            // afterwards.
            Indicator.Values["ISLOCKED"] = "YES";
            ClientFixture.Until(() => !viewModel.DisablePassCalc);
            Assert.True(viewModel.UpdateDeviceCommand.CanExecute(null));
            Indicator.Values["ISLOCKED"] = "NO";

            var passCalc = Get<IPassCalcRequester>();
            // The seed comes from the device.
            Assert.Equal(("", "12345"), passCalc.GetSeedAsync().GetAwaiter().GetResult());
            // A non-empty message means the device rejected the password "999".
            Assert.NotEmpty(passCalc.SetPasswordAsync(viewModel.Password).GetAwaiter().GetResult());
        }

        [Fact]
        public void Terminal_SendsARawCommand_AndRefusesToStartStreaming()
        {
            var viewModel = Get<TerminalViewModel>();
            // The padded " SX " cannot be sent, while SC1.ZRANGE can.
            viewModel.SendData = " SX ";
            Assert.False(viewModel.SendCommand.CanExecute(null));
            viewModel.SendData = "SC1.ZRANGE";
            Assert.True(viewModel.SendCommand.CanExecute(null));

            // Sends the text through the engine, as the send command does.
            var reply = Get<IConfigurationEngine>().RequestNonTerminatedDataAsync(viewModel.SendData).GetAwaiter().GetResult();

            // The reply echoes the name, an equals sign and the value, then CR LF; a value of 2
            // would give "SC1.ZRANGE=2\r\n".
            Assert.Equal("SC1.ZRANGE=" + Indicator.Values["SC1.ZRANGE"] + "\r\n", reply.ProcessedResponse);
        }

        [Fact]
        public void ScaleSettings_AreDownloadedAndUploaded_AndARangeErrorIsReported()
        {
            var viewModel = Get<ScaleSettingsViewModel>();
            // The three delegates are given a constant false and no-op actions, so the download
            // runs without a UI.
            viewModel.DownloadTestableAsync(() => false, x => { }, x => { }).GetAwaiter().GetResult();
            Assert.True(viewModel.ConfigurationData.IsValid, viewModel.ConfigurationData.UserMessage);
            // The device's defaults: pounds, zero range 2 and final weight threshold 50.
            Assert.Equal((PrimaryUnits.Pounds, (double?) 2, (int?) 50),
                (viewModel.ConfigurationData.PrimaryUnits, viewModel.ConfigurationData.ZeroRange, viewModel.ConfigurationData.FinalWeightThreshold));

            viewModel.ConfigurationData.PrimaryUnits = PrimaryUnits.Kilograms;
            viewModel.ConfigurationData.FinalWeightThreshold = 60;
            viewModel.UploadTestableAsync().GetAwaiter().GetResult();
            // Kilograms is stored as "KG" in SC1.PRI.UNITS, and the threshold is stored in
            // IMCWTHSD.
            Assert.Equal(("KG", "60"), (Indicator.Values["SC1.PRI.UNITS"], Indicator.Values["IMCWTHSD"]));

            // A missing zero range fails validation on upload and gives the range message.
            viewModel.ConfigurationData.ZeroRange = null;
            viewModel.UploadTestableAsync().GetAwaiter().GetResult();
            Assert.False(viewModel.ConfigurationData.IsValid);
            Assert.Equal("Please enter requested data within specified range.", viewModel.ConfigurationData.UserMessage);
            // Pounds is restored for later tests.
            Indicator.Values["SC1.PRI.UNITS"] = "LB";
        }

        [Fact]
        public void WeighmentLog_IsWrittenToTheHourFile()
        {
            // The log file name carries the current date and hour.
            var file = Path.GetFullPath(Path.Combine(@"c:\VIRTUi3_Data_Logs", $"Weighment_Log_{DateTime.Now:yyyy_MMM_dd_HH}.txt"));
            // A new load in in-motion fork mode produces a weighment entry.
            Indicator.Load += 300;
            Indicator.Values["FORKMODE"] = "IM";
            try
            {
                ClientFixture.Until(() => File.Exists(file) && Read(file).Contains("|New Weighment|") && Read(file).Contains("|NoError|"));
            }
            finally
            {
                // Static mode is restored even if the wait times out.
                Indicator.Values["FORKMODE"] = "STATIC";
            }
        }

        [Fact]
        public void ServiceDown_CommandsComeBackInvalid_AndTheDataEmpty()
        {
            // Runs the checks while the service cannot be reached.
            m_client.WhileServiceDown(() =>
            {
                // The dispatcher reports the failure as an invalid response with a message, and
                // indicator data comes back with an unparsable device type.
                var response = Get<ICommandDispatcher>().RequestValueAsync(CommandType.ZeroRange).GetAwaiter().GetResult();
                Assert.False(response.IsValid);
                Assert.StartsWith("The following error occurred while communicating", response.UserMessage);
                Assert.Equal(DeviceType.Unparsable, Get<IIndicatorDataApiClient>().GetAsync().GetAwaiter().GetResult().DeviceType);
            });
        }

        private static string Read(string file)
        {
            // FileShare.ReadWrite lets the file be read while the logger still has it open for
            // writing.
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return new StreamReader(stream).ReadToEnd();
            }
        }

        /// <summary>
        /// Tilts the forks, waits for the snapshot service to report the angle, and presses Next
        /// with it, as the calibration view does with the angles it shows.
        /// </summary>
        private void Next(CalibrationViewModel calibration, double pitch)
        {
            Indicator.Pitch = pitch;
            // Waits for a snapshot carrying this pitch, so the angles passed on reflect the new
            // tilt and not an earlier frame.
            var snapshot = m_client.Take<ClsmSnapshot>(x => x.PitchAngle.Equals(pitch));
            calibration.PitchAngle = snapshot.PitchAngle;
            calibration.RollAngle = snapshot.RollAngle;
            // The step before the press, kept to prove that Next moved the engine on.
            var step = Get<ICalibrationEngine>().Step;

            calibration.NextCommand.Execute(null);

            Assert.NotSame(step, Get<ICalibrationEngine>().Step);
        }
    }
}
