using System;
using System.Collections.Generic;
using AutoMapper;
using Client;
using Client.DataLoggers;
using Client.Files;
using Client.Model.Application;
using Client.Services.Api;
using Client.Services.Application;
using Client.Services.Calibration;
using Client.Services.Configuration;
using Client.Services.Diagnostic;
using Client.Services.Indicator;
using Client.ViewModel;
using Client.ViewModel.Calibration;
using Client.ViewModel.Configuration;
using Client.ViewModel.Diagnostic;
using Client.ViewModel.Indicator;
using Client.ViewModel.Options;
using Core.Communications;
using Core.Files;
using Core.IO;
using Core.Model.Settings;
using Core.Services.Api;
using Core.Services.Indicator;
using Core.Services.Settings;
using Core.Settings;
using TinyMessenger;
using Xunit;

namespace Tests.Client
{
    /// <summary>
    /// The client's real container: every registration its jobs resolve (all but the WPF windows,
    /// controls and window position manager) must be there, because InitializeContainer swallows
    /// the exception of a failed step and leaves the registrations after it out.
    /// </summary>
    [Collection("Client")]
    public class BootstrapperTests
    {
        private readonly ClientFixture m_client;

        public BootstrapperTests(ClientFixture client)
        {
            m_client = client;
        }

        [Fact]
        public void Initialize_RegistersEverythingTheJobsResolve()
        {
            // The last assertion expects this locator's HTTP client to use the fixture's host
            // address, which the fixture set before its own Initialize call.
            var locator = Bootstrapper.Initialize();
            var types = new[]
            {
                typeof(ICalibrationEngine), typeof(ICalibrationStepFactory), typeof(IAngleRangerFactory), typeof(IDiagnosticEngine),
                typeof(IConfigurationEngine), typeof(IUploadFileEngine), typeof(ISnapshotService), typeof(IIndicatorDataService),
                typeof(ICliArgsService), typeof(IClientSettings), typeof(IFlyoutService), typeof(IDialogServiceFactory),
                typeof(IModeRequester), typeof(IPassCalcRequester), typeof(ICommandDispatcher), typeof(ITinyMessengerHub), typeof(IMapper),
                typeof(ICommandRequestApiClient), typeof(ISnapshotApiClient), typeof(IIndicatorDataApiClient), typeof(IResetIndicatorApiClient),
                typeof(IScaleCommunicationsSettingsApiClient), typeof(IServiceSettings), typeof(IAvailableSerialPorts),
                typeof(IPrintTicketApiClient), typeof(IRefreshIndicatorDataApiClient), typeof(IFilePersistence<ClientSettingsData>),
                typeof(IDataLogManager), typeof(IWeighmentLogger), typeof(IDataLogFileWriter), typeof(IFileReader), typeof(IFileWriter),
                typeof(IIndicatorViewModel), typeof(IMiniIndicatorViewModel), typeof(ICalibrationViewModel), typeof(IDiagnosticViewModel),
                typeof(IUserModeViewModel), typeof(IJBoxTypeViewModel), typeof(IScaleCommunicationsViewModel),
                typeof(IPrinterCommunicationsViewModel), typeof(IMiniIndicatorSettingsViewModel), typeof(MenuViewModel),
                typeof(SaveAndRestoreViewModel), typeof(ScaleSettingsViewModel), typeof(ScaleTestViewModel), typeof(TerminalViewModel)
            };

            // Failures are gathered instead of stopping at the first one, so a single run reports
            // every type that does not resolve, each with the message of its innermost exception.
            var missing = new List<string>();
            foreach (var type in types)
            {
                try
                {
                    locator.GetInstance(type);
                }
                catch (Exception exception)
                {
                    missing.Add($"{type.Name}: {exception.GetBaseException().Message}");
                }
            }

            Assert.Empty(missing);
            // The two IPersistSettings registrations are named, so they are resolved by key rather
            // than through the type list above.
            Assert.NotNull(locator.GetInstance<IPersistSettings>("ScaleConnectionPersistSettings"));
            Assert.NotNull(locator.GetInstance<IPersistSettings>("PrinterConnectionPersistSettings"));
            // Comparing Uri values rather than strings lets an address with no trailing slash
            // match the base address, because Uri adds the root path.
            Assert.Equal(new Uri(m_client.Host.Address), locator.GetInstance<IHttpClientFactory>().Get().BaseAddress);
        }

        [Fact]
        public void CliArgs_StartupUiIsReadWhateverItsCase_AndUnknownKeysAreSkipped()
        {
            var cliArgsService = Bootstrapper.Initialize().GetInstance<ICliArgsService>();

            // The unknown key and the value after it are expected to be skipped, leaving
            // "-startupui mini" to set the startup UI to Mini.
            cliArgsService.Update(new List<string> { "-unknown", "x", "-startupui", "mini" });

            Assert.Equal(UiType.Mini, cliArgsService.Get().StartupUi);
        }
    }
}
