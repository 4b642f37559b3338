/*
 * Shows scale diagnostic readings. The refresh command and each RequestDiagnosticViewMessage from
 * the hub reload the data, and the clear command first clears the engine's diagnostic flags and
 * then reloads. A reload blanks the bound data, shows a progress dialog, takes a fresh snapshot
 * from the diagnostic engine, closes the dialog, and shows the snapshot's ErrorMessage when
 * IsError is set. The hub subscription made in the constructor is removed in Cleanup.
 */
using System.Threading.Tasks;
using Client.Model.Messages;
using Client.Services.Application;
using Client.Services.Diagnostic;
using Core.Windows.Wpf.ViewModels;
using GalaSoft.MvvmLight.Command;
using TinyMessenger;

namespace Client.ViewModel.Diagnostic
{
	public class DiagnosticViewModel : ViewModelBase, IDiagnosticViewModel
	{
		private const string REFRESH_DATA_USER_MESSAGE = "Retrieving scale data...";
		private const string CLEAR_DIAGNOSTIC_FLAGS_USER_MESSAGE = "Clearing all events...";
		private const string PROGRESS_BAR_TITLE = "Diagnostic Service";
		private const string PROGRESS_BAR_ERROR_TITLE = "Diagnostic Service Error";

		private readonly IDiagnosticEngine m_diagnosticEngine;
		private readonly IDialogServiceFactory m_dialogServiceFactory;
		private readonly ITinyMessengerHub m_tinyMessengerHub;
		private RelayCommand m_clearDiagnosticFlagsCommand;
		private RelayCommand m_refreshDiagnosticDataCommand;
		private TinyMessageSubscriptionToken m_requestDiagnosticViewMessageSubscriptionToken;

		public DiagnosticViewModel(IDiagnosticEngine diagnosticEngine, ITinyMessengerHub tinyMessengerHub,
			IDialogServiceFactory dialogServiceFactory)
		{
			this.m_diagnosticEngine = diagnosticEngine;
			this.m_tinyMessengerHub = tinyMessengerHub;
			this.m_dialogServiceFactory = dialogServiceFactory;
			this.SubscribeToMessenger(tinyMessengerHub);
		}

		/// <summary>
		/// Clears first and then reloads, so the view shows the readings as they are after
		/// clearing.
		/// </summary>
		public RelayCommand ClearDiagnosticFlagsCommand
		{
			get
			{
				return this.m_clearDiagnosticFlagsCommand
					?? (this.m_clearDiagnosticFlagsCommand = new RelayCommand(() =>
					{
						this.m_diagnosticEngine.ClearDiagnosticFlags();
						this.UpdateViewModelData(CLEAR_DIAGNOSTIC_FLAGS_USER_MESSAGE);
					}));
			}
		}

		/// <summary>
		/// Stored through the base class's GetValue and SetValue, keyed by this property's
		/// expression.
		/// </summary>
		public DiagnosticViewModelData DiagnosticViewModelData
		{
			get
			{
				return this.GetValue(() => this.DiagnosticViewModelData);
			}

			set
			{
				this.SetValue(() => this.DiagnosticViewModelData, value);
			}
		}

		public RelayCommand RefreshDiagnosticDataCommand
		{
			get
			{
				return this.m_refreshDiagnosticDataCommand
					?? (this.m_refreshDiagnosticDataCommand = new RelayCommand(() =>
					{
						this.UpdateViewModelData(REFRESH_DATA_USER_MESSAGE);
					}));
			}
		}

		/// <summary>
		/// Unsubscribes before the base cleanup, so no further view requests reach this instance.
		/// </summary>
		public override void Cleanup()
		{
			this.UnsubscribeFromMessenger();

			base.Cleanup();
		}

		private void HandleRequestDiagnosticViewMessage(RequestDiagnosticViewMessage message)
		{
			this.UpdateViewModelData(REFRESH_DATA_USER_MESSAGE);
		}

		private void SubscribeToMessenger(ITinyMessengerHub messengerHub)
		{
			this.m_requestDiagnosticViewMessageSubscriptionToken =
				messengerHub.Subscribe<RequestDiagnosticViewMessage>(this.HandleRequestDiagnosticViewMessage);
		}

		private void UnsubscribeFromMessenger()
		{
			// The null check and the reset to null below make a second Cleanup call a no-op.
			if (this.m_requestDiagnosticViewMessageSubscriptionToken == null)
			{
				return;
			}

			this.m_tinyMessengerHub.Unsubscribe<RequestDiagnosticViewMessage>(
				this.m_requestDiagnosticViewMessageSubscriptionToken);
			this.m_requestDiagnosticViewMessageSubscriptionToken = null;
		}

		private async void UpdateViewModelData(string userMessage)
		{
			// An empty instance (all strings empty, IsError false) replaces the old readings, so
			// stale values are not shown while the new ones load.
			this.DiagnosticViewModelData = new DiagnosticViewModelData();
			await this.m_dialogServiceFactory.Get()
				.ShowProgressAsync(PROGRESS_BAR_TITLE, userMessage)
				.ConfigureAwait(false);

			this.DiagnosticViewModelData = this.m_diagnosticEngine.GetDiagnosticViewModelData();

			await this.m_dialogServiceFactory.Get().CloseProgressAsync().ConfigureAwait(true);

			// Checked on the fresh snapshot, and only after the progress dialog is closed.
			if (this.DiagnosticViewModelData.IsError)
			{
				await this.m_dialogServiceFactory.Get()
					.ShowMessageResultAsync(
						PROGRESS_BAR_ERROR_TITLE,
						this.DiagnosticViewModelData.ErrorMessage).ConfigureAwait(false);
			}
		}
	}
}
