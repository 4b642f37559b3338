/*
 * Backs a terminal panel where the user types a raw command, sends it to the scale through the
 * configuration engine and sees the processed reply in TerminalData. Sending shows a progress
 * dialog and waits for the reply. It then closes the dialog and shows the reply's UserMessage when
 * the reply is invalid. A RequestRefreshTerminalMessage clears both text fields.
 */
using Core.Windows.Wpf.ViewModels;
using Client.Model.Messages;
using Client.Services.Configuration;
using GalaSoft.MvvmLight.CommandWpf;
using TinyMessenger;
using Client.Services.Application;
using Core.IO;

namespace Client.ViewModel.Configuration
{
    public class TerminalViewModel : ViewModelBase
    {
        private const string PROGRESS_BAR_TITLE = "Please Wait...";
        private const string SEND_INDICATOR_DATA_USER_MESSAGE = "Communicating with scale";
        private const string SERVICE_NAME = "Terminal ";
        private const string MESSAGE_BOX_ERROR_TITLE = "Terminal Error";
        private const string START_STREAM_FRAME_EDP_COMMAND = "sx";

        private readonly IConfigurationEngine m_configurationEngine;
        private readonly IDialogServiceFactory m_dialogServiceFactory;
        private TinyMessageSubscriptionToken m_requestRefreshMessageSubscriptionToken;

        private RelayCommand m_sendCommand;

        public TerminalViewModel(
            ITinyMessengerHub messengerHub,
            IConfigurationEngine configurationEngine,
            IDialogServiceFactory dialogServiceFactory) {
            m_configurationEngine = configurationEngine;
            m_dialogServiceFactory = dialogServiceFactory;
            InitializeData();
            SubscribeToMessenger(messengerHub);
        }

        /// <summary>
        /// CanExecute rejects empty input and any form of the stream-start command, so that command
        /// cannot be sent from this panel.
        /// </summary>
        public RelayCommand SendCommand => m_sendCommand ??
                                           (m_sendCommand = new RelayCommand(
                                               SendCommandHandler,
                                               () => !string.IsNullOrEmpty(SendData) && !IsStartStreamingCommand(SendData)));

        public string SendData {
            get { return GetValue(() => SendData); }
            set { SetValue(() => SendData, value); }
        }

        public string TerminalData {
            get { return GetValue(() => TerminalData); }
            set { SetValue(() => TerminalData, value); }
        }

        protected override void OnDispose()
        {
            m_requestRefreshMessageSubscriptionToken?.Dispose();
        }

        private void InitializeData()
        {
            SendData = string.Empty;
            TerminalData = string.Empty;
        }

        private static bool IsStartStreamingCommand(string data)
        {
            // Lower-cased and trimmed first, so " SX " and "sx=1" both match while "sxy" does not.
            var trimmed = data.ToLower().Trim();
            return trimmed.Equals(START_STREAM_FRAME_EDP_COMMAND) || trimmed.StartsWith("sx=");
        }

        /// <summary>
        /// Resets SendData and TerminalData to empty strings; the message's contents are not read.
        /// </summary>
        private void RequestRefreshMessageHandler(RequestRefreshTerminalMessage msg)
        {
            InitializeData();
        }

        private CommandResponse Send()
        {
            // Cleared before the request so the previous reply is not left on screen while
            // waiting.
            TerminalData = string.Empty;

            var data = SendData;

            // Blocks the calling thread until the engine's asynchronous request completes, then
            // takes its result directly.
            var results = m_configurationEngine.RequestNonTerminatedDataAsync(data).GetAwaiter().GetResult();

            TerminalData = results.ProcessedResponse;

            return results;
        }

        private async void SendCommandHandler()
        {
            await m_dialogServiceFactory.Get()
                .ShowProgressAsync(PROGRESS_BAR_TITLE, SEND_INDICATOR_DATA_USER_MESSAGE)
                .ConfigureAwait(false);

            var results = Send();

            // Closed before any error is shown, so the error dialog appears only after the
            // progress dialog is gone.
            await m_dialogServiceFactory.Get().CloseProgressAsync().ConfigureAwait(true);

            if (!results.IsValid) {
                await m_dialogServiceFactory.Get()
                    .ShowMessageResultAsync(MESSAGE_BOX_ERROR_TITLE, results.UserMessage).ConfigureAwait(false);
            }
        }

        private void SubscribeToMessenger(ITinyMessengerHub messengerHub)
        {
            m_requestRefreshMessageSubscriptionToken =
                messengerHub.Subscribe<RequestRefreshTerminalMessage>(RequestRefreshMessageHandler);
        }
    }
}
