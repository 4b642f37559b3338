/*
 * Runs the save-and-restore screen for a scale through four lazily created commands: a factory
 * reset, a dump of all data or of calibration to a file, and an upload of a calibration file. Save
 * and upload do not choose files here. They publish a request message on the hub, and the work
 * starts when the matching response message arrives through the subscriptions made in the
 * constructor and released in OnDispose. Each operation shows a progress dialog while the
 * configuration or upload engine talks to the scale, closes it, and then shows either success or
 * the engine's user message.
 */
using System;
using System.Threading.Tasks;
using MahApps.Metro.Controls.Dialogs;
using Client.Model.Messages;
using Client.Services.Application;
using Client.Services.Configuration;
using Core.IO;
using Core.Model;
using Core.Windows.Wpf.ViewModels;
using GalaSoft.MvvmLight.CommandWpf;
using TinyMessenger;

namespace Client.ViewModel.Configuration
{
	public class SaveAndRestoreViewModel : ViewModelBase
	{
		private const string CAL_FILE_FILTER = @"Calibration File (*.cal)|*.cal";
		private const string CAL_FILE_EXTENSION = @"cal";
		private const string TXT_FILE_FILTER = @"Plain Text (*.txt)|*.txt";
		private const string TXT_FILE_EXTENSION = @"txt";
		/// <summary>
		/// Separates the heading from the dumped scale data in the success message that
		/// SaveNonTerminatedCommandResponseToFileAsync shows.
		/// </summary>
		private const string NEW_LINE = "\r\n";

		private const string SERVICE_NAME = "Save & Restore ";
		private const string MESSAGE_BOX_WARNING_TITLE = "Save & Restore Warning";
		private const string RESET_CONFIGURATION_WARNING_USER_MESSAGE =
			"This will restore factory defaults for scale calibration and configuration settings. Do you want to continue?";

		private const string PROGRESS_BAR_TITLE = "Please Wait...";
		private const string RESET_CONFIGURATION_IN_PROGRESS_USER_MESSAGE = "Performing factory reset of scale";
		private const string MESSAGE_BOX_ERROR_TITLE = "Save & Restore Error";
		private const string MESSAGE_BOX_TITLE = "Save & Restore Message";
		private const string RESET_CONFIGURATION_SUCCESS_USER_MESSAGE = "Scale reset to factory defaults";
		private const string SEND_INDICATOR_DATA_USER_MESSAGE = "Communicating with scale";

		private const string MESSAGE_BOX_NOTICE_TITLE = "Save & Restore Notice";
		private const string LOAD_DATA_SUCCESS_USER_MESSAGE = "Successfully uploaded data from file";
		private const string SAVE_TO_FILE_ERROR_USER_MESSAGE =
			"An error occurred when saving data to file\r\nPlease verify file name and try again";

		private readonly IConfigurationEngine m_configurationEngine;
		private readonly IDialogServiceFactory m_dialogServiceFactory;
		private readonly ITinyMessengerHub m_messengerHub;
		private readonly IUploadFileEngine m_uploadFileEngine;
		private RelayCommand m_downloadAllCommand;
		private RelayCommand m_downloadCalibrationCommand;
		private RelayCommand m_factoryResetCommand;
		/// <summary>
		/// Kept so that OnDispose can dispose them, which ends delivery of file-dialog responses to
		/// this instance.
		/// </summary>
		private TinyMessageSubscriptionToken m_responseConfigurationOpenFileDialogMessageSubscriptionToken;
		private TinyMessageSubscriptionToken m_responseConfigurationSaveFileDialogMessageSubscriptionToken;
		private RelayCommand m_uploadCalibrationCommand;

		public SaveAndRestoreViewModel(ITinyMessengerHub messengerHub, IConfigurationEngine configurationEngine,
			IDialogServiceFactory dialogServiceFactory, IUploadFileEngine uploadFileEngine)
		{
			this.m_messengerHub = messengerHub;
			this.m_configurationEngine = configurationEngine;
			this.m_dialogServiceFactory = dialogServiceFactory;
			this.m_uploadFileEngine = uploadFileEngine;
			this.SubscribeToMessenger(messengerHub);
		}

		/// <summary>
		/// Sends ResetConfiguration as a terminated command with no dialogs, so callers can await
		/// the raw CommandResponse directly.
		/// </summary>
		public Task<CommandResponse> FactoryResetAsync()
		{
			return this.m_configurationEngine.RequestTerminatedCommandAsync(CommandType.ResetConfiguration);
		}

		/// <summary>
		/// Async void because RelayCommand calls it as a plain action. Any answer other than
		/// Affirmative, such as Negative, returns before anything is sent to the scale.
		/// </summary>
		public async void FactoryResetCommandHandler()
		{
			var factoryResetResult =
				await this.m_dialogServiceFactory.Get()
					.AskQuestionAsync(MESSAGE_BOX_WARNING_TITLE, RESET_CONFIGURATION_WARNING_USER_MESSAGE)
					.ConfigureAwait(false);

			if (MessageDialogResult.Affirmative != factoryResetResult)
			{
				return;
			}

			var progressDialogController =
				await this.m_dialogServiceFactory.Get()
					.ShowIndeterminateProgressAsync(
						PROGRESS_BAR_TITLE,
						RESET_CONFIGURATION_IN_PROGRESS_USER_MESSAGE)
					.ConfigureAwait(false);

			var response = await this.FactoryResetAsync().ConfigureAwait(false);

			// The progress dialog is closed before the result dialog opens, so the two are never
			// shown together.
			await progressDialogController.CloseAsync().ConfigureAwait(false);

			// An invalid response shows the engine's own UserMessage under the error title. A
			// valid one shows the fixed success text.
			if (!response.IsValid)
			{
				await this.m_dialogServiceFactory.Get()
					.ShowMessageResultAsync(MESSAGE_BOX_ERROR_TITLE, response.UserMessage).ConfigureAwait(false);
			}
			else
			{
				await this.m_dialogServiceFactory.Get()
					.ShowMessageResultAsync(MESSAGE_BOX_TITLE, RESET_CONFIGURATION_SUCCESS_USER_MESSAGE)
					.ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Disposing the tokens stops the hub from calling the handlers after this view model is
		/// disposed. The null-conditional calls skip tokens that were never set.
		/// </summary>
		protected override void OnDispose()
		{
			this.m_responseConfigurationOpenFileDialogMessageSubscriptionToken?.Dispose();
			this.m_responseConfigurationSaveFileDialogMessageSubscriptionToken?.Dispose();
		}

		/// <summary>
		/// DumpAll output is offered as a .txt file. DumpCalibration below uses .cal, so a dump can
		/// later be picked by the .cal-filtered upload dialog.
		/// </summary>
		private void DownloadAllCommandHandler()
		{
			this.RequestSaveCommandResponseToFile(CommandType.DumpAll, TXT_FILE_EXTENSION, TXT_FILE_FILTER);
		}

		private void DownloadCalibrationCommandHandler()
		{
			this.RequestSaveCommandResponseToFile(CommandType.DumpCalibration, CAL_FILE_EXTENSION, CAL_FILE_FILTER);
		}

		/// <summary>
		/// Starts the upload without awaiting it, because LoadDataFromFileAsync is async void.
		/// </summary>
		private void HandleResponseConfigurationOpenFileDialogMessage(ResponseConfigurationOpenFileDialogMessage message)
		{
			this.LoadDataFromFileAsync(message.FilePath);
		}

		/// <summary>
		/// The response carries the command that RequestSaveCommandResponseToFile put in the
		/// request, so the right dump is run for the path the user picked.
		/// </summary>
		private async void HandleResponseConfigurationSaveFileDialogMessageAsync(ResponseConfigurationSaveFileDialogMessage message)
		{
			var filePath = message.FilePath;
			var command = message.Command;
			await this.SaveNonTerminatedCommandResponseToFileAsync(filePath, command).ConfigureAwait(false);
		}

		/// <summary>
		/// The request hands the upload engine callbacks into the cancellable progress dialog. The
		/// engine reports its progress and status text through them and polls IsCanceled to learn
		/// whether the user pressed cancel.
		/// </summary>
		private async void LoadDataFromFileAsync(string filePath)
		{
			var progressDialogController =
				await this.m_dialogServiceFactory.Get().ShowCancellableProgressAsync(PROGRESS_BAR_TITLE, SEND_INDICATOR_DATA_USER_MESSAGE).ConfigureAwait(false);

			var result = await this.m_uploadFileEngine.UploadFileAsync(new UploadFileRequest
			{
				FilePath = filePath,
				SetProgress = (value) => progressDialogController.SetProgress(value),
				SetProgressMessage = (userMessage) => progressDialogController.SetMessage(userMessage),
				IsCanceled = () => progressDialogController.IsCanceled,
			}).ConfigureAwait(false);

			if (progressDialogController != null)
			{
				await progressDialogController.CloseAsync().ConfigureAwait(false);
			}

			// A failed upload is reported under the notice title, not the error title, using the
			// engine's message.
			if (!result.IsValid)
			{
				await this.m_dialogServiceFactory
					.Get().ShowMessageResultAsync(MESSAGE_BOX_NOTICE_TITLE, result.UserMessage).ConfigureAwait(false);
			}
			else
			{
				await this.m_dialogServiceFactory
					.Get().ShowMessageResultAsync(MESSAGE_BOX_TITLE, LOAD_DATA_SUCCESS_USER_MESSAGE).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Only publishes the request; no scale traffic or file I/O happens until a
		/// ResponseConfigurationSaveFileDialogMessage comes back.
		/// </summary>
		private void RequestSaveCommandResponseToFile(CommandType command, string fileExtension, string fileFilter)
		{
			var msg = new RequestConfigurationSaveFileDialogMessage(command, fileExtension, fileFilter);
			this.m_messengerHub.Publish(msg);
		}

		/// <summary>
		/// Reads the requested dump from the scale as a non-terminated command, writes the
		/// processed text to filePath, closes the progress dialog, and then reports the outcome.
		/// </summary>
		private async Task SaveNonTerminatedCommandResponseToFileAsync(string filePath, CommandType command)
		{
			await this.m_dialogServiceFactory.Get()
				.ShowProgressAsync(PROGRESS_BAR_TITLE, SEND_INDICATOR_DATA_USER_MESSAGE).ConfigureAwait(true);

			var response =
				await this.m_configurationEngine.RequestNonTerminatedCommandAsync(command).ConfigureAwait(false);

			// Starts true so that when the scale request fails, the file is never written and only
			// the response's error is shown, not the save-to-file error as well.
			var saveToFileResult = true;
			if (response.IsValid)
			{
				// Only a valid response is written. SaveDataToFileAsync returns false when the
				// write fails.
				saveToFileResult = await this.m_configurationEngine
					.SaveDataToFileAsync(filePath, response.ProcessedResponse)
					.ConfigureAwait(false);
			}

			// Closed before any result dialog, whichever branch follows.
			await this.m_dialogServiceFactory.Get().CloseProgressAsync().ConfigureAwait(true);

			if (response.IsValid)
			{
				// The success dialog repeats the saved text after the path, for example the path,
				// a comma, a line break and then the dump.
				await this.m_dialogServiceFactory.Get()
					.ShowMessageResultAsync(MESSAGE_BOX_TITLE, $"Saved the following data to file \"{filePath}\",{NEW_LINE}{response.ProcessedResponse}")
					.ConfigureAwait(false);
			}

			if (!response.IsValid)
			{
				await this.m_dialogServiceFactory.Get()
					.ShowMessageResultAsync(MESSAGE_BOX_ERROR_TITLE, response.UserMessage).ConfigureAwait(false);
			}

			if (!saveToFileResult)
			{
				await this.m_dialogServiceFactory.Get()
					.ShowMessageResultAsync(MESSAGE_BOX_ERROR_TITLE, SAVE_TO_FILE_ERROR_USER_MESSAGE).ConfigureAwait(false);
			}
		}

		/// <summary>
		/// Both handlers are registered once, at construction, and stay registered until OnDispose
		/// disposes the tokens.
		/// </summary>
		private void SubscribeToMessenger(ITinyMessengerHub messengerHub)
		{
			this.m_responseConfigurationOpenFileDialogMessageSubscriptionToken =
				messengerHub.Subscribe<ResponseConfigurationOpenFileDialogMessage>(
					this.HandleResponseConfigurationOpenFileDialogMessage);

			this.m_responseConfigurationSaveFileDialogMessageSubscriptionToken =
				messengerHub.Subscribe<ResponseConfigurationSaveFileDialogMessage>(
					this.HandleResponseConfigurationSaveFileDialogMessageAsync);
		}

		/// <summary>
		/// Asks for an open-file dialog restricted to .cal files.
		/// HandleResponseConfigurationOpenFileDialogMessage starts the upload once the chosen path
		/// comes back.
		/// </summary>
		private void UploadCalibrationCommandHandler()
		{
			var msg = new RequestConfigurationOpenFileDialogMessage(CAL_FILE_EXTENSION, CAL_FILE_FILTER);
			this.m_messengerHub.Publish(msg);
		}

		/// <summary>
		/// Each command is created on first access and cached, so every binding gets the same
		/// instance.
		/// </summary>
		public RelayCommand DownloadAllCommand
		{
			get
			{
				return this.m_downloadAllCommand
					?? (this.m_downloadAllCommand = new RelayCommand(this.DownloadAllCommandHandler));
			}
		}

		public RelayCommand DownloadCalibrationCommand
		{
			get
			{
				return this.m_downloadCalibrationCommand
					?? (this.m_downloadCalibrationCommand = new RelayCommand(this.DownloadCalibrationCommandHandler));
			}
		}

		public RelayCommand FactoryResetCommand
		{
			get
			{
				return this.m_factoryResetCommand
					?? (this.m_factoryResetCommand = new RelayCommand(this.FactoryResetCommandHandler));
			}
		}

		public RelayCommand UploadCalibrationCommand
		{
			get
			{
				return this.m_uploadCalibrationCommand
					?? (this.m_uploadCalibrationCommand = new RelayCommand(this.UploadCalibrationCommandHandler));
			}
		}
	}
}
