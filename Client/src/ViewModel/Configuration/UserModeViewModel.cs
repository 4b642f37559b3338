/*
 * Backs a user mode screen that lists the mode ids known to the local client settings and to the
 * service settings API. It preselects the client's current mode and writes a chosen mode to both
 * stores. Refreshing merges the two id lists, rebuilds Modes on the UI dispatcher and then sets
 * SelectedMode. Updating writes to the client first, writes to the service only when that
 * succeeds, then refreshes. A RequestRefreshUserModeSettingsMessage triggers the same refresh. In
 * either handler, exceptions close the progress dialog and show one generic error message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Client.Model.Messages;
using Client.Services.Application;
using Client.Services.Api;
using Core.Services.Settings;
using Core.Windows.Wpf.ViewModels;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Practices.ObjectBuilder2;
using TinyMessenger;
using static System.String;

namespace Client.ViewModel.Configuration {
    /// <summary>
    /// View Model for user mode context.
    /// </summary>
    public class UserModeViewModel : ViewModelBase, IUserModeViewModel {
        private const string PROGRESS_BAR_TITLE = "Please Wait...";
        private const string SEND_INDICATOR_DATA_USER_MESSAGE = "Uploading data to scale";

        private const string MESSAGE_BOX_ERROR_TITLE = "User Mode Error";

        private const string REFRESH_DATA_USER_MESSAGE = "Downloading data from scale";
        private const string USER_ERROR_MESSAGE = "There was an error while transferring data to the server. Error has been logged.";

        private readonly IClientSettings m_clientSettings;
        private readonly IDialogServiceFactory m_dialogServiceFactory;
        private readonly IServiceSettings m_serviceSettingsApiClient;
        private RelayCommand m_refreshDataCommand;
        private TinyMessageSubscriptionToken m_requestRefreshUserModeMessageSubscriptionToken;
        private RelayCommand m_updateDeviceCommand;

        /// <summary>
        /// Constructor.
        /// </summary>
        public UserModeViewModel(
            IDialogServiceFactory dialogServiceFactory
            , IClientSettings clientSettings
            , IServiceSettings serviceSettingsApiClient
            , ITinyMessengerHub messengerHub) {
            m_dialogServiceFactory = dialogServiceFactory;
            m_clientSettings = clientSettings;
            m_serviceSettingsApiClient = serviceSettingsApiClient;
            InitializeData();
            SubscribeToMessenger(messengerHub);
        }

        /// <summary>
        /// List of modes available.
        /// </summary>
        public ObservableCollection<string> Modes {
            get { return GetValue(() => Modes); }
            private set { SetValue(() => Modes, value); }
        }

        /// <summary>
        /// Command to refresh data from scale further updating data/view model.
        /// </summary>
        public RelayCommand RefreshDataCommand => m_refreshDataCommand ??
                                                  (m_refreshDataCommand =
                                                      new RelayCommand(RefreshDeviceCommandHandler));
        /// <summary>
        /// Currently selected mode id
        /// </summary>
        public string SelectedMode {
            get { return GetValue(() => SelectedMode); }
            set { SetValue(() => SelectedMode, value); }
        }
        /// <summary>
        /// Command that will update scale with selected configuration and then get application to refresh its data from scale.
        /// </summary>
        public RelayCommand UpdateDeviceCommand => m_updateDeviceCommand ??
                                                   (m_updateDeviceCommand =
                                                       new RelayCommand(UpdateDeviceCommandHandler, IsSelectedModeValid));

        protected override void OnDispose() {
            m_requestRefreshUserModeMessageSubscriptionToken?.Dispose();
        }

        /// <summary>
        /// Merges both id lists, drops duplicates and sorts with the default string comparer:
        /// client ["B","A"] and service ["A","C"] give ["A","B","C"].
        /// </summary>
        private async Task<IList<string>> GetModesAsync() {
            var clientUserModes = await m_clientSettings.GetUserModeIdsAsync().ConfigureAwait(false);
            var serviceUserModes = await m_serviceSettingsApiClient.GetUserModeIdsAsync().ConfigureAwait(false);
            return clientUserModes.Concat(serviceUserModes).Distinct().OrderBy(x => x).ToList();
        }
        private void HandleRequestRefreshMessage(RequestRefreshUserModeSettingsMessage msg) {
            RefreshDeviceCommandHandler();
        }

        private void InitializeData() {
            // Starts with an empty list and selection, so UpdateDeviceCommand stays unavailable
            // until a refresh selects a mode.
            Modes = new ObservableCollection<string>();
            SelectedMode = "";
        }

        /// <summary>
        /// Backs UpdateDeviceCommand's CanExecute: a null, empty or whitespace-only selection
        /// cannot be sent.
        /// </summary>
        private bool IsSelectedModeValid() {
            return !IsNullOrWhiteSpace(SelectedMode);
        }

        private async Task RefreshDataAsync() {
            (var _, var currentClientUserMode) = await m_clientSettings.GetCurrentUserModeAsync().ConfigureAwait(false);
            await m_serviceSettingsApiClient.GetCurrentUserModeAsync().ConfigureAwait(false);

            var modes = await GetModesAsync().ConfigureAwait(false);
            UpdateModesCollection(modes);

            // Keeps the client's current mode only if it appears in the rebuilt Modes, otherwise
            // clears the selection, which makes IsSelectedModeValid false. This depends on
            // UpdateModesCollection having finished, which holds because Dispatcher.Invoke runs
            // synchronously.
            SelectedMode = Modes.Contains(currentClientUserMode.Id) ? currentClientUserMode.Id : "";
        }

        /// <summary>
        /// On success the progress dialog is closed once. On any exception it is closed in the
        /// catch instead, and the generic message is shown in place of the exception details. Being
        /// async void, its callers here do not wait for it.
        /// </summary>
        private async void RefreshDeviceCommandHandler() {
            try {
                await m_dialogServiceFactory.Get().ShowProgressAsync(PROGRESS_BAR_TITLE, REFRESH_DATA_USER_MESSAGE)
                    .ConfigureAwait(false);
                await RefreshDataAsync().ConfigureAwait(false);
                await m_dialogServiceFactory.Get().CloseProgressAsync().ConfigureAwait(false);
			}catch (Exception) {
                await m_dialogServiceFactory.Get().CloseProgressAsync().ConfigureAwait(false);
                await m_dialogServiceFactory.Get().ShowMessageResultAsync(MESSAGE_BOX_ERROR_TITLE, USER_ERROR_MESSAGE)
                    .ConfigureAwait(false);
            }
        }

        private void SubscribeToMessenger(ITinyMessengerHub messengerHub) {
            m_requestRefreshUserModeMessageSubscriptionToken =
                messengerHub.Subscribe<RequestRefreshUserModeSettingsMessage>(HandleRequestRefreshMessage);
        }

        /// <summary>
        /// The service call runs only when the client returned no error text, so a client failure
        /// leaves the service unchanged. Whatever the outcome, the dialog closes, any error text is
        /// shown and a refresh reloads the lists.
        /// </summary>
        private async void UpdateDeviceCommandHandler() {
            try {
                await m_dialogServiceFactory.Get().ShowProgressAsync(PROGRESS_BAR_TITLE, SEND_INDICATOR_DATA_USER_MESSAGE)
                    .ConfigureAwait(false);
                var errorMessage = await m_clientSettings.SetUserModeIdAsync(SelectedMode).ConfigureAwait(false);
                if (IsNullOrWhiteSpace(errorMessage))
                {
                    errorMessage = await m_serviceSettingsApiClient.SetUserModeIdAsync(SelectedMode).ConfigureAwait(false);
                }
                await m_dialogServiceFactory.Get().CloseProgressAsync().ConfigureAwait(false);
                if (!IsNullOrWhiteSpace(errorMessage)) {
                    await m_dialogServiceFactory.Get().ShowMessageResultAsync(MESSAGE_BOX_ERROR_TITLE, errorMessage)
                        .ConfigureAwait(false);
                }

                // Not awaited; failures during the refresh are handled by that method's own catch,
                // not by the catch below.
                RefreshDeviceCommandHandler();
            }catch (Exception) {
                await m_dialogServiceFactory.Get().CloseProgressAsync().ConfigureAwait(false);
                await m_dialogServiceFactory.Get().ShowMessageResultAsync(MESSAGE_BOX_ERROR_TITLE, USER_ERROR_MESSAGE)
                    .ConfigureAwait(false);
            }
        }

        private void UpdateModesCollection(IList<string> modes) {
            // Invoke runs the rebuild on the UI thread. This is needed because after
            // ConfigureAwait(false) this code may be on a pool thread, while WPF expects the
            // ObservableCollection Modes to change on the UI thread. A null list leaves Modes
            // empty.
            DispatcherHelper.UIDispatcher.Invoke(() => {
                Modes.Clear();
                modes?.ForEach(x => {
                    Modes.Add(x);
                });
            });
        }
    }
}
