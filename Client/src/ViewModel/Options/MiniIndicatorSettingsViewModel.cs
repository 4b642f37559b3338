/*
 * View model for editing the mini indicator's window width, window height and button width, which
 * belong to the current client user mode settings. A refresh request from the messenger hub loads
 * the user mode from IClientSettings, validates it and copies its three values into bindable
 * properties. SaveCommand copies them back into CurrentClientUserMode and saves it. Both paths run
 * inside WrapProgressDialogForActionAsync, which shows a progress dialog and turns a returned
 * error string or a thrown exception into an error message box. Setting either window dimension
 * re-validates ButtonWidth against the new size.
 */
using Client.Model.Messages;
using Client.Services.Application;
using Core.Model.Settings;
using Core.Windows.Wpf.ViewModels;
using GalaSoft.MvvmLight.CommandWpf;
using log4net;
using System;
using System.Threading.Tasks;
using TinyMessenger;

namespace Client.ViewModel.Options
{
    public class MiniIndicatorSettingsViewModel : ViewModelBase, IMiniIndicatorSettingsViewModel
    {
        private const string PROGRESS_BAR_TITLE = "Mini Indicator Settings";
        private const string PROGRESS_BAR_ERROR_TITLE = "Mini Indicator Settings Error";
        private const string ACCESSING_SETTINGS_MESSAGE = "Accessing settings...";
        private const string USER_ERROR_MESSAGE = "The following error occurred while processing settings.";
        private readonly IClientSettings m_clientSettings;
        private readonly IDialogServiceFactory m_dialogServiceFactory;
        private readonly ILog m_logger;
        private readonly ITinyMessengerHub m_tinyMessengerHub;

        private RelayCommand m_saveCommand;

        /// <summary>
        /// Kept so OnDispose can remove the refresh subscription made in the constructor.
        /// </summary>
        private TinyMessageSubscriptionToken m_subscriptionTokenRequestUpdateMessage;


        public MiniIndicatorSettingsViewModel(
            ILog logger,
            IClientSettings clientSettings,
            IDialogServiceFactory dialogServiceFactory,
            ITinyMessengerHub tinyMessengerHub)
        {
            m_logger = logger;
            m_clientSettings = clientSettings;
            m_dialogServiceFactory = dialogServiceFactory;
            m_tinyMessengerHub = tinyMessengerHub;

            // Gives CurrentClientUserMode a non-null value before the first refresh has loaded the
            // stored one.
            CurrentClientUserMode = new ClientUserModeSettings();

            SubscribeToMessenger(tinyMessengerHub);
        }

        public double ButtonWidth
        {
            get
            {
                return GetValue(() => ButtonWidth);
            }

            set
            {
                // The raw value is passed to ValidateButtonWidth together with the current height
                // and width, and only the returned value is stored.
                double buttonWidth = MiniIndicatorSettings.ValidateButtonWidth(value, WindowHeight, WindowWidth);

                SetValue(() => ButtonWidth, buttonWidth);
            }
        }

        public ClientUserModeSettings CurrentClientUserMode
        {
            get
            {
                return GetValue(() => CurrentClientUserMode);
            }

            set
            {
                SetValue(() => CurrentClientUserMode, value);
            }
        }

        public RelayCommand SaveCommand =>
            m_saveCommand ?? (m_saveCommand = new RelayCommand(() =>
            {
                // The task is not awaited, so the command returns at once; failures are handled
                // inside the wrapper.
                WrapProgressDialogForActionAsync(SaveCommandFunc).ConfigureAwait(false);
            }));

        public double WindowHeight
        {
            get
            {
                return GetValue(() => WindowHeight);
            }

            set
            {
                double windowHeight = MiniIndicatorSettings.ValidateWindowHeight(value);

                SetValue(() => WindowHeight, windowHeight);

                // Re-checks the existing button width against the new height; the assignment goes
                // through the ButtonWidth setter, which validates it once more.
                ButtonWidth = MiniIndicatorSettings.ValidateButtonWidth(ButtonWidth, WindowHeight, WindowWidth);
            }
        }

        public double WindowWidth
        {
            get
            {
                return GetValue(() => WindowWidth);
            }

            set
            {
                double windowWidth = MiniIndicatorSettings.ValidateWindowWidth(value);

                SetValue(() => WindowWidth, windowWidth);

                ButtonWidth = MiniIndicatorSettings.ValidateButtonWidth(ButtonWidth, WindowHeight, WindowWidth);
            }
        }

        public string RefreshMiniIndicatorFunc()
        {
            (string errorMessage, ClientUserModeSettings clientUserModeSettings) = m_clientSettings.GetCurrentUserModeAsync().GetAwaiter().GetResult();

            // Validation happens before the object is stored and copied, so the property setters
            // below receive data that has already been through ValidateData.
            clientUserModeSettings.MiniIndicatorSettings.ValidateData();

            CurrentClientUserMode = clientUserModeSettings;

            UpdateViewModelData(clientUserModeSettings);

            return errorMessage;
        }

        public string SaveCommandFunc()
        {
            // Copies the edited values in first so SaveUserMode sees them; the wrapper treats the
            // returned string as an error only when it is not null or whitespace.
            UpdateUserModeFromViewModelData(CurrentClientUserMode);

            return m_clientSettings.SaveUserMode(CurrentClientUserMode);
        }

        /// <summary>
        /// Runs funcWithErrorResponse synchronously between opening and closing a progress dialog.
        /// A null, empty or whitespace result counts as success. Any other result, or any exception
        /// from the func or the dialog service, is shown in an error dialog; exceptions are logged
        /// first and reported with their Message.
        /// </summary>
        public async Task WrapProgressDialogForActionAsync(Func<string> funcWithErrorResponse)
        {
            try
            {
                await m_dialogServiceFactory.Get().ShowProgressAsync(PROGRESS_BAR_TITLE, ACCESSING_SETTINGS_MESSAGE).ConfigureAwait(false);

                string errorMessage = funcWithErrorResponse.Invoke();

                await m_dialogServiceFactory.Get().CloseProgressAsync().ConfigureAwait(false);

                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    await m_dialogServiceFactory.Get().CloseProgressAsync().ConfigureAwait(false);

                    await m_dialogServiceFactory.Get().ShowMessageResultAsync(PROGRESS_BAR_ERROR_TITLE, CreateErrorMessage(errorMessage)).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                m_logger.Error(ex);

                // If the func threw, the progress dialog may still be open, so it is closed before
                // the error is shown.
                await m_dialogServiceFactory.Get().CloseProgressAsync().ConfigureAwait(false);

                await m_dialogServiceFactory.Get().ShowMessageResultAsync(PROGRESS_BAR_ERROR_TITLE, CreateErrorMessage(ex.Message)).ConfigureAwait(false);
            }
        }

        protected override void OnDispose()
        {
            // The token is cleared after unsubscribing, so a second dispose skips this block.
            if (m_subscriptionTokenRequestUpdateMessage != null)
            {
                m_tinyMessengerHub.Unsubscribe<RequestRefreshMiniIndicatorSettingsMessage>(m_subscriptionTokenRequestUpdateMessage);

                m_subscriptionTokenRequestUpdateMessage = null;
            }
        }

        private static string CreateErrorMessage(string error)
        {
            // For example, "File not found" becomes the fixed prefix, a blank line, then "File not
            // found".
            return $"{USER_ERROR_MESSAGE}\n\n{error}";
        }

        private void HandleRequestRefreshMiniIndicatorSettingsMessage(RequestRefreshMiniIndicatorSettingsMessage msg)
        {
            // The handler returns without waiting for the reload, so the messenger is not blocked
            // while the dialog is shown.
            WrapProgressDialogForActionAsync(RefreshMiniIndicatorFunc).ConfigureAwait(false);
        }

        private void SubscribeToMessenger(ITinyMessengerHub tinyMessengerHub)
        {
            m_subscriptionTokenRequestUpdateMessage = tinyMessengerHub.Subscribe<RequestRefreshMiniIndicatorSettingsMessage>(HandleRequestRefreshMiniIndicatorSettingsMessage);
        }

        private void UpdateUserModeFromViewModelData(ClientUserModeSettings clientUserModeSettings)
        {
            clientUserModeSettings.MiniIndicatorSettings.WindowWidth = WindowWidth;
            clientUserModeSettings.MiniIndicatorSettings.WindowHeight = WindowHeight;
            clientUserModeSettings.MiniIndicatorSettings.ButtonWidth = ButtonWidth;
        }

        private void UpdateViewModelData(ClientUserModeSettings currentClientUserMode)
        {
            // Width and height are set first, and each re-validates the old ButtonWidth;
            // ButtonWidth is set last so the loaded value is checked against both loaded
            // dimensions and is not overwritten afterwards.
            WindowWidth = currentClientUserMode.MiniIndicatorSettings.WindowWidth;
            WindowHeight = currentClientUserMode.MiniIndicatorSettings.WindowHeight;
            ButtonWidth = currentClientUserMode.MiniIndicatorSettings.ButtonWidth;
        }
    }
}
