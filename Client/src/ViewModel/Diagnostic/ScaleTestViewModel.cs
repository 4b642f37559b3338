/*
 * Lets the user type raw data for the scale and shows the scale's reply in a terminal field.
 * SendCommand runs only for non-empty input that is not the start-streaming command. It shows a
 * progress dialog, sends the text through the configuration engine as non-terminated data, puts
 * the processed reply in TerminalData, closes the dialog, and reports an invalid reply's message.
 * A RequestRefreshScaleTestMessage resets both text fields, and OnDispose disposes that
 * subscription.
 */
using System;
using System.Threading.Tasks;
using Client.Model.Messages;
using Client.Services.Application;
using Client.Services.Configuration;
using Core.Windows.Wpf.ViewModels;
using GalaSoft.MvvmLight.CommandWpf;
using TinyMessenger;

namespace Client.ViewModel.Diagnostic
{
	public class ScaleTestViewModel : ViewModelBase
	{
		private const string PROGRESS_BAR_TITLE = "Please Wait...";
		private const string SEND_INDICATOR_DATA_USER_MESSAGE = "Communicating with scale";
		private const string SERVICE_NAME = "Scale Test";
		private const string MESSAGE_BOX_ERROR_TITLE = "Scale TestError";
		private const string START_STREAM_FRAME_EDP_COMMAND = "sx";

		private readonly IConfigurationEngine m_configurationEngine;
		private readonly IDialogServiceFactory m_dialogServiceFactory;
		private TinyMessageSubscriptionToken m_requestRefreshMessageSubscriptionToken;
		private RelayCommand m_sendCommand;

		public ScaleTestViewModel(ITinyMessengerHub messengerHub, IConfigurationEngine configurationEngine, IDialogServiceFactory dialogServiceFactory)
		{
			this.m_configurationEngine = configurationEngine;
			this.m_dialogServiceFactory = dialogServiceFactory;
			this.InitializeData();
			this.SubscribeToMessenger(messengerHub);
		}

		protected override void OnDispose()
		{
			this.m_requestRefreshMessageSubscriptionToken?.Dispose();
		}

		private void InitializeData()
		{
			this.SendData = string.Empty;
			this.TerminalData = string.Empty;
		}

		/// <summary>
		/// Lowercases and trims before comparing. For example, "  SX=5 " becomes "sx=5", which
		/// starts with "sx=" and matches. "SX" matches exactly, while "sxa" matches neither test.
		/// </summary>
		private static bool IsStartStreamingCommand(string data)
		{
			string sanitizedData = data.ToLower().Trim();
			bool result = sanitizedData.Equals(START_STREAM_FRAME_EDP_COMMAND)
				|| sanitizedData.StartsWith($"{START_STREAM_FRAME_EDP_COMMAND}=");

			return result;
		}

		private void RequestRefreshMessageHandler(RequestRefreshScaleTestMessage msg)
		{
			this.InitializeData();
		}

		/// <summary>
		/// Clears the terminal first so an earlier reply is not left on screen. GetResult blocks
		/// until the engine returns its response.
		/// </summary>
		private Core.IO.CommandResponse Send()
		{
			this.TerminalData = string.Empty;

			var sendData = this.SendData;
			var sendCommandResponse = this.m_configurationEngine.RequestNonTerminatedDataAsync(sendData).GetAwaiter().GetResult();
			this.TerminalData = sendCommandResponse.ProcessedResponse;

			return sendCommandResponse;
		}

		private async void SendCommandHandler()
		{
			await this.m_dialogServiceFactory
				.Get()
				.ShowProgressAsync(PROGRESS_BAR_TITLE, SEND_INDICATOR_DATA_USER_MESSAGE).ConfigureAwait(false);

			var response = this.Send();

			await this.m_dialogServiceFactory.Get().CloseProgressAsync().ConfigureAwait(true);

			// Only an invalid response produces a dialog; a valid reply is shown only in
			// TerminalData.
			if (!response.IsValid)
			{
				await this.m_dialogServiceFactory
					.Get().ShowMessageResultAsync(MESSAGE_BOX_ERROR_TITLE, response.UserMessage).ConfigureAwait(false);
			}
		}

		private void SubscribeToMessenger(ITinyMessengerHub messengerHub)
		{
			this.m_requestRefreshMessageSubscriptionToken =
				messengerHub.Subscribe<RequestRefreshScaleTestMessage>(this.RequestRefreshMessageHandler);
		}

		/// <summary>
		/// The CanExecute predicate disables Send for null or empty input and for any form of the
		/// start-streaming command.
		/// </summary>
		public RelayCommand SendCommand
		{
			get
			{
				return
					this.m_sendCommand ??
					(this.m_sendCommand = new RelayCommand(
						this.SendCommandHandler,
						() =>
							!string.IsNullOrEmpty(this.SendData) && !IsStartStreamingCommand(this.SendData)));
			}
		}

		public string SendData
		{
			get
			{
				return this.GetValue(() => this.SendData);
			}

			set
			{
				this.SetValue(() => this.SendData, value);
			}
		}

		public string TerminalData
		{
			get
			{
				return this.GetValue(() => this.TerminalData);
			}

			set
			{
				this.SetValue(() => this.TerminalData, value);
			}
		}
	}
}
