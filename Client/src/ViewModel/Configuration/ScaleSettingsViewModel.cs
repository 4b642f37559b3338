/*
 * Drives a scale settings screen that downloads configuration from a scale and uploads edits back
 * to it. The configuration engine supplies ordered lists of asynchronous commands. Download passes
 * one ConfigurationData through each value command in turn and reports progress to a cancellable
 * dialog. Upload passes the current ConfigurationData through the set commands and stops applying
 * them at the first invalid result. Both paths replace the shared ConfigurationData property and
 * show its UserMessage in an error dialog when IsValid is false. A
 * RequestRefreshScaleSettingsMessage starts a download, and the upload command follows each upload
 * with a fresh download.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Core.Enums;
using Client.Model.Configuration;
using Client.Model.Messages;
using Client.Services.Configuration;
using Microsoft.Practices.ObjectBuilder2;
using Client.Services.Application;
using Core.Windows.Wpf.ViewModels;
using GalaSoft.MvvmLight.CommandWpf;
using MahApps.Metro.Controls.Dialogs;
using TinyMessenger;

namespace Client.ViewModel.Configuration {
    public class ScaleSettingsViewModel : ViewModelBase {
        private const string NEW_LINE = "\r\n";
        private const string PROGRESS_BAR_TITLE = "Please Wait...";
        private const string SAVE_DATA_USER_MESSAGE = "Uploading to scale";
        private const string MESSAGE_BOX_ERROR_TITLE = "Scale Settings Error";

        private const string REFRESH_DATA_USER_MESSAGE = "Downloading from scale";
        private const string REFRESH_DATA_CANCELED_USER_MESSAGE = "Refresh of scale settings canceled by user";

        private readonly IConfigurationEngine m_configurationEngine;
        private readonly IDialogServiceFactory m_dialogServiceFactory;
        private RelayCommand m_refreshConfigurationDataCommand;
        private TinyMessageSubscriptionToken m_requestRefreshMessageSubscriptionToken;
        private RelayCommand m_saveConfigurationDataCommand;

        public ScaleSettingsViewModel(
            ITinyMessengerHub messengerHub,
            IConfigurationEngine configurationEngine,
            IDialogServiceFactory dialogServiceFactory) {
            m_configurationEngine = configurationEngine;
            m_dialogServiceFactory = dialogServiceFactory;
            InitializeData();
            SubscribeToMessenger(messengerHub);
        }

        public ConfigurationData ConfigurationData {
            get { return GetValue(() => ConfigurationData); }
            set { SetValue(() => ConfigurationData, value); }
        }

        public RelayCommand DownloadCommand => m_refreshConfigurationDataCommand ??
                                               (m_refreshConfigurationDataCommand =
                                                   new RelayCommand(DownloadCommandHandler));

        public ObservableCollection<PrimaryUnits> PrimaryUnitsList {
            get { return GetValue(() => PrimaryUnitsList); }
            set { SetValue(() => PrimaryUnitsList, value); }
        }

        public RelayCommand UploadCommand => m_saveConfigurationDataCommand ??
                                             (m_saveConfigurationDataCommand = new RelayCommand(UploadCommandHandler));

        /// <summary>
        /// Replaces ConfigurationData with the download result even when that result is invalid or
        /// was cut short by cancellation, so callers must check IsValid afterward.
        /// </summary>
        public async Task DownloadTestableAsync(
            Func<bool> isCancelled,
            Action<double> setProgress,
            Action<string> setProgressMessage) {
            var result = await DownloadAsync(isCancelled, setProgress, setProgressMessage).ConfigureAwait(false);
            ConfigurationData = result;
        }

        public async Task UploadTestableAsync() {
            var result = await UploadAsync(ConfigurationData, m_configurationEngine.GetConfigurationSetCommands()).ConfigureAwait(false);
            ConfigurationData = result;
        }

        protected override void OnDispose() {
            m_requestRefreshMessageSubscriptionToken?.Dispose();
        }

        /// <summary>
        /// With no earlier error the cancel notice stands alone. Otherwise the last command error
        /// comes first, then a blank line, then the notice, so the earlier failure stays visible.
        /// </summary>
        private static string CreateRefreshCancelledUserMessage(string userMessage) {
            return string.IsNullOrEmpty(userMessage)
                ? REFRESH_DATA_CANCELED_USER_MESSAGE
                : $"{userMessage}" +
                  $"{NEW_LINE}" +
                  $"{NEW_LINE}" +
                  $"{REFRESH_DATA_CANCELED_USER_MESSAGE}";
        }

        /// <summary>
        /// Gives the download notice plus a whole-number percent (0.5 shows as 50 %, with spacing
        /// set by the current culture), then a blank line. When errorCount is 2 it ends with Error
        /// Count:2, and with no errors it ends in the two line breaks.
        /// </summary>
        private static string CreateRefreshProgressMessage(double progressPercent, int errorCount) {
            var errorMessage = errorCount > 0 ? $"Error Count:{errorCount}" : string.Empty;
            return $"{REFRESH_DATA_USER_MESSAGE} {progressPercent:P0}" +
                   $"{NEW_LINE}" +
                   $"{NEW_LINE}" +
                   $"{errorMessage}";
        }

        private async Task<ConfigurationData> DownloadAsync(
            Func<bool> isCancelled,
            Action<double> setProgress,
            Action<string> setProgressMessage) {
            // Each command receives the instance returned by the previous one, so this empty
            // instance is the seed the first command fills in.
            var info = new ConfigurationData();
            var userMessage = string.Empty;
            var errorCount = 0;
            var commands = m_configurationEngine.GetConfigurationValueCommands();
            // Starts at 1 so progress counts the command just finished: with 4 commands the bar
            // reads 0.25, 0.5, 0.75 and then 1.0.
            var currentIndex = 1;
            foreach (var command in commands) {
                // Checked before each command, so a command already running always finishes; after
                // cancellation the remaining commands are skipped.
                if (isCancelled()) {
                    userMessage = CreateRefreshCancelledUserMessage(userMessage);
                    break;
                }

                info = await command(info).ConfigureAwait(false);
                // A failing command does not stop the download; only the latest failure's message
                // is kept, while errorCount counts every failure.
                if (!info.IsValid) {
                    userMessage = info.UserMessage;
                    ++errorCount;
                }

                var progressPercent = (double) currentIndex / m_configurationEngine.GetConfigurationValueCommands().Count;
                var normalizedProgress = progressPercent <= 1.0 ? progressPercent : 1.0;
                var message = CreateRefreshProgressMessage(normalizedProgress, errorCount);
                setProgress(normalizedProgress);
                setProgressMessage(message);
                ++currentIndex;
            }

            // Any recorded error or cancel text marks the whole result invalid, even when the last
            // command returned a valid instance.
            if (!string.IsNullOrEmpty(userMessage)) {
                info.IsValid = false;
                info.UserMessage = userMessage;
            }

            return info;
        }

        /// <summary>
        /// The dialog's IsCanceled flag feeds the download loop, and its progress and text are
        /// updated after each command. It is closed before any error dialog appears. Being async
        /// void, callers do not wait for it.
        /// </summary>
        private async void DownloadCommandHandler() {
            var controller = await m_dialogServiceFactory.Get().ShowCancellableProgressAsync(PROGRESS_BAR_TITLE,
                REFRESH_DATA_USER_MESSAGE).ConfigureAwait(false);

            await DownloadTestableAsync(() => controller.IsCanceled, (progress) => { controller.SetProgress(progress); },
                (message) => { controller.SetMessage(message); }).ConfigureAwait(false);

            if (controller != null) {
                await controller.CloseAsync().ConfigureAwait(false);
            }

            if (!ConfigurationData.IsValid) {
                await m_dialogServiceFactory.Get().ShowMessageResultAsync(MESSAGE_BOX_ERROR_TITLE,
                    ConfigurationData.UserMessage).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Lists every value of enum T in the order Enum.GetValues returns them, which is sorted by
        /// underlying value; a non-enum T makes GetValues throw.
        /// </summary>
        private static ObservableCollection<T> GetObservableList<T>() {
            var collection = new ObservableCollection<T>();
            Enum.GetValues(typeof(T)).Cast<T>().ForEach(x => { collection.Add(x); });
            return collection;
        }

        private void HandleRequestRefreshMessage(RequestRefreshScaleSettingsMessage msg) {
            DownloadCommandHandler();
            InitializeData();
        }

        private void InitializeData() {
            PrimaryUnitsList = GetObservableList<PrimaryUnits>();
            ConfigurationData = new ConfigurationData();
        }

        private void SubscribeToMessenger(ITinyMessengerHub messengerHub) {
            m_requestRefreshMessageSubscriptionToken =
                messengerHub.Subscribe<RequestRefreshScaleSettingsMessage>(HandleRequestRefreshMessage);
        }

        /// <summary>
        /// Each set command receives the data returned by the previous one. Once a command returns
        /// invalid data the rest are not run, and the caller gets a new ConfigurationData holding
        /// only IsValid false and that command's UserMessage. With no commands the input comes back
        /// unchanged.
        /// </summary>
        private static async Task<ConfigurationData> UploadAsync(
            ConfigurationData configurationData,
            IEnumerable<Func<ConfigurationData, Task<ConfigurationData>>> setCommands) {
            var isValid = true;
            foreach (var setCommand in setCommands) {
                if (isValid) {
                    configurationData = await setCommand(configurationData).ConfigureAwait(false);
                    isValid = configurationData.IsValid;
                }
            }

            return isValid
                ? configurationData
                : new ConfigurationData {IsValid = false, UserMessage = configurationData.UserMessage};
        }

        private async void UploadCommandHandler() {
            var controller = await m_dialogServiceFactory.Get()
                                 .ShowIndeterminateProgressAsync(PROGRESS_BAR_TITLE, SAVE_DATA_USER_MESSAGE)
                                 .ConfigureAwait(false);

            await UploadTestableAsync().ConfigureAwait(false);

            if (controller != null) {
                await controller.CloseAsync().ConfigureAwait(false);
            }

            if (!ConfigurationData.IsValid) {
                await m_dialogServiceFactory.Get().ShowMessageResultAsync(MESSAGE_BOX_ERROR_TITLE,
                    ConfigurationData.UserMessage).ConfigureAwait(false);
            }

            // Runs after failed uploads too, reloading the screen from the scale; it is not
            // awaited, so this handler ends while that download is still in progress.
            DownloadCommandHandler();
        }
    }
}
