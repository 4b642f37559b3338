/*
 * Shows the connected J box's type and lock state and lets the user send a password when a pass
 * calculation is required. A repeater started in the constructor takes the latest indicator data
 * from an observer on each run and recomputes CurrentState and DisablePassCalc from it.
 * RefreshDataCommand, or a RequestRefreshJBoxTypeMessage from the hub, shows a progress dialog
 * while it fetches a new seed and refreshes indicator data, then reports any seed error in a
 * message box. UpdateDeviceCommand sends Password to the pass-calc requester and then always runs
 * the same refresh.
 */
using Client.Model.Messages;
using Client.Services.Api;
using Client.Services.Application;
using Core.Common;
using Core.Enums;
using Core.Model;
using Core.Services.Indicator;
using Core.Windows.Wpf.ViewModels;
using GalaSoft.MvvmLight.CommandWpf;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TinyMessenger;

namespace Client.ViewModel.Configuration
{
    /// <summary>
    ///     Provides a view model to handle all data for J Box Type
    /// </summary>
    public class JBoxTypeViewModel : ViewModelBase, IJBoxTypeViewModel
    {
        /// <summary>
        /// Shown when the device type is Unparsable or not a gray or red J box, and used before any
        /// data has arrived.
        /// </summary>
        private const string CURRENT_STATE_UNKNOWN_DEVICE = "Unknown Device";
        /// <summary>
        /// Passed to the indicator data observer's Initialize in the constructor.
        /// </summary>
        private const int INDICATOR_VIEWMODEL_DATA_OBSERVER_CAPACITY = 1;
        private const string PROGRESS_BAR_TITLE = "Please Wait...";
        private const string SEND_INDICATOR_DATA_USER_MESSAGE = "Uploading data to scale";
        private const string MESSAGE_BOX_ERROR_TITLE = "JBox Type Error";
        private const string REFRESH_DATA_USER_MESSAGE = "Downloading data from scale";
        private readonly IDialogServiceFactory m_dialogServiceFactory;
        private readonly Core.Common.IObserver<IIndicatorViewModelData> m_indicatorViewModelDataObserver;
        private readonly ILog m_logger;
        private readonly IPassCalcRequester m_passCalcRequester;
        private readonly IActionRepeater m_processIndicatorViewModelDataAction;
        private readonly IRefreshIndicatorDataApiClient m_refreshIndicatorDataApiClient;
        private RelayCommand m_refreshDataCommand;
        private TinyMessageSubscriptionToken m_requestConfigurationViewMessageSubscriptionToken;
        private RelayCommand m_updateDeviceCommand;

        /// <summary>
        ///     Initializes a new instance of the <see cref="JBoxTypeViewModel"/> class
        /// </summary>
        /// <param name="logger">
        ///     Log handler
        /// </param>
        /// <param name="indicatorViewModelDataObserver">
        ///     Observe the changes on <see cref="IIndicatorViewModelData"/>
        /// </param>
        /// <param name="processIndicatorViewModelDataAction">
        ///     Repeating action processor
        /// </param>
        /// <param name="passCalcRequester">
        ///     Expose <see cref="IPassCalcRequester"/> methods
        /// </param>
        /// <param name="dialogServiceFactory">
        ///     Dialog service factory
        /// </param>
        /// <param name="refreshIndicatorDataApiClient">
        ///     Refresh <see cref="IIndicatorViewModelData"/>
        /// </param>
        /// <param name="messengerHub">
        ///     Allow subscription to Messenger
        /// </param>
        public JBoxTypeViewModel(
            ILog logger,
            Core.Common.IObserver<IIndicatorViewModelData> indicatorViewModelDataObserver,
            IActionRepeater processIndicatorViewModelDataAction,
            IPassCalcRequester passCalcRequester,
            IDialogServiceFactory dialogServiceFactory,
            IRefreshIndicatorDataApiClient refreshIndicatorDataApiClient,
            ITinyMessengerHub messengerHub)
        {
            // Runs before any field is assigned. It touches only bindable properties, so the view
            // starts with a known state and empty Seed and Password.
            InitializeData();

            m_logger = logger;
            m_passCalcRequester = passCalcRequester;
            m_dialogServiceFactory = dialogServiceFactory;
            m_refreshIndicatorDataApiClient = refreshIndicatorDataApiClient;
            // The observer is assigned before the repeater starts, because each repeated run calls
            // TakeNext on it.
            m_indicatorViewModelDataObserver = InitializeIndicatorViewModelDataObserver(indicatorViewModelDataObserver);
            m_processIndicatorViewModelDataAction = InitializeActionRepeater(processIndicatorViewModelDataAction);

            SubscribeToMessenger(messengerHub);
        }

        /// <summary>
        ///     Releases the observer and the repeating action
        /// </summary>
        public override void Cleanup()
        {
            // Releases the polling pair here. OnDispose releases only the messenger subscription.
            m_indicatorViewModelDataObserver?.Dispose();
            m_processIndicatorViewModelDataAction?.Dispose();
            base.Cleanup();
        }

        /// <summary>
        ///     State of device
        /// </summary>
        public string CurrentState
        {
            get => GetValue(() => CurrentState);
            set => SetValue(() => CurrentState, value);
        }

        /// <summary>
        ///     Toggles ability to write password
        /// </summary>
        public bool DisablePassCalc
        {
            get => GetValue(() => DisablePassCalc);
            set => SetValue(() => DisablePassCalc, value);
        }

        /// <summary>
        ///     Password
        /// </summary>
        public string Password
        {
            get => GetValue(() => Password);
            set => SetValue(() => Password, value);
        }

        /// <summary>
        ///     Handles the refreshing of <see cref="IIndicatorViewModelData"/>
        /// </summary>
        public RelayCommand RefreshDataCommand => m_refreshDataCommand
            ?? (m_refreshDataCommand = new RelayCommand(RefreshDataCommandHandler));

        /// <summary>
        ///     Seed retrieved from the device
        /// </summary>
        public string Seed
        {
            get => GetValue(() => Seed);
            set => SetValue(() => Seed, value);
        }

        /// <summary>
        ///     Handles the updating of the device
        /// </summary>
        public RelayCommand UpdateDeviceCommand => m_updateDeviceCommand
            ?? (m_updateDeviceCommand = new RelayCommand(
                   UpdateDeviceCommandHandler,
                   () => !string.IsNullOrWhiteSpace(Password) && !DisablePassCalc));

        /// <summary>
        ///     Processes the <see cref="IIndicatorViewModelData"/>
        /// </summary>
        public void ProcessIndicatorViewModelData()
        {
            try
            {
                // Runs on each repetition. Failures are logged and replaced by defaults so the
                // repeated action keeps running.
                TryProcessIndicatorViewModelData();
            }
            catch (Exception exception)
            {
                m_logger.Error(exception);
                // Falls back to a newly constructed data object, so CurrentState and
                // DisablePassCalc are recomputed from its default values.
                ProcessIndicatorViewModelData(new IndicatorViewModelData());
            }
        }

        /// <summary>
        ///     Disposes of managed resources
        /// </summary>
        protected override void OnDispose()
        {
            m_requestConfigurationViewMessageSubscriptionToken?.Dispose();
        }

        /// <summary>
        /// For GrayJBox or RedJBox, the result joins the device type's abbreviation and the lock
        /// state's abbreviation with a space. Unparsable and every other type give "Unknown
        /// Device".
        /// </summary>
        private static string GetCurrentState(DeviceType deviceType, IsLocked isLocked)
        {
            switch (deviceType)
            {
                case DeviceType.Unparsable:
                    return CURRENT_STATE_UNKNOWN_DEVICE;

                case DeviceType.GrayJBox:
                case DeviceType.RedJBox:
                    var currentStateDeviceType = GetEnumAbbreviation(deviceType);
                    var currentStateIsLocked = GetEnumAbbreviation(isLocked);
                    return $"{currentStateDeviceType} {currentStateIsLocked}";

                default:
                    return CURRENT_STATE_UNKNOWN_DEVICE;
            }
        }

        private static string GetEnumAbbreviation<T>(T deviceType)
        {
            return EnumAbbreviationAttribute.FromMember(deviceType);
        }

        private static string GetErrorMessage(IEnumerable<string> errorMessages)
        {
            // Returns the first message that is not blank, or "" when there is none. For example,
            // a list holding only null gives "", and an error dialog is then not shown.
            return errorMessages.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x)) ?? "";
        }

        private void HandleRequestRefreshMessage(RequestRefreshJBoxTypeMessage msg)
        {
            RefreshDataCommandHandler();
        }

        private IActionRepeater InitializeActionRepeater(IActionRepeater actionRepeater)
        {
            // ProcessIndicatorViewModelData is repeated with 60 as the second argument. Unlike a
            // view that waits for a message, polling starts as soon as the view model is
            // constructed.
            actionRepeater.Initialize(ProcessIndicatorViewModelData, 60);
            actionRepeater.Start();

            return actionRepeater;
        }

        private void InitializeData()
        {
            CurrentState = CURRENT_STATE_UNKNOWN_DEVICE;
            Seed = "";
            Password = "";
        }

        private static Core.Common.IObserver<IIndicatorViewModelData> InitializeIndicatorViewModelDataObserver(Core.Common.IObserver<IIndicatorViewModelData> observer)
        {
            observer.Initialize(INDICATOR_VIEWMODEL_DATA_OBSERVER_CAPACITY);
            return observer;
        }

        /// <summary>
        /// Only a locked GrayJBox needs a pass calculation. A locked RedJBox gives false, so
        /// DisablePassCalc becomes true.
        /// </summary>
        private static bool IsPassCalcRequired(DeviceType deviceType, IsLocked isLocked)
        {
            return deviceType.Equals(DeviceType.GrayJBox) &&
                   isLocked.Equals(IsLocked.Yes);
        }

        private void ProcessIndicatorViewModelData(IIndicatorViewModelData viewModelData)
        {
            CurrentState = GetCurrentState(viewModelData.DeviceType, viewModelData.IsLocked);
            // Setting DisablePassCalc also gates UpdateDeviceCommand through its can-execute
            // check.
            DisablePassCalc = !IsPassCalcRequired(viewModelData.DeviceType, viewModelData.IsLocked);
        }

        private async Task<string> RefreshDataAsync()
        {
            var (getSeedErrorMessage, seed) = await m_passCalcRequester.GetSeedAsync().ConfigureAwait(false);
            // A new seed always clears Password, which disables UpdateDeviceCommand until a new
            // password is entered.
            Seed = seed;
            Password = "";

            await m_refreshIndicatorDataApiClient.RefreshAsync().ConfigureAwait(false);

            // Only the seed request's error message goes into the result that the caller shows.
            return GetErrorMessage(new List<string> { getSeedErrorMessage });
        }

        private async void RefreshDataCommandHandler()
        {
            // The progress dialog is shown before the requests and closed after them. The error
            // box is shown only after the progress dialog has been closed.
            await m_dialogServiceFactory.Get().ShowProgressAsync(PROGRESS_BAR_TITLE, REFRESH_DATA_USER_MESSAGE).ConfigureAwait(false);

            var errorMessage = await RefreshDataAsync().ConfigureAwait(false);

            await m_dialogServiceFactory.Get().CloseProgressAsync().ConfigureAwait(false);

            if(!string.IsNullOrWhiteSpace(errorMessage))
            {
                await m_dialogServiceFactory.Get().ShowMessageResultAsync(MESSAGE_BOX_ERROR_TITLE, errorMessage).ConfigureAwait(false);
            }
        }

        private void SubscribeToMessenger(ITinyMessengerHub messengerHub)
        {
            m_requestConfigurationViewMessageSubscriptionToken = messengerHub.Subscribe<RequestRefreshJBoxTypeMessage>(HandleRequestRefreshMessage);
        }

        private void TryProcessIndicatorViewModelData()
        {
            var viewModelData = m_indicatorViewModelDataObserver.TakeNext();
            ProcessIndicatorViewModelData(viewModelData);
        }

        private async void UpdateDeviceCommandHandler()
        {
            await m_dialogServiceFactory.Get().ShowProgressAsync(PROGRESS_BAR_TITLE, SEND_INDICATOR_DATA_USER_MESSAGE).ConfigureAwait(false);
            
            // The requester returns an error string. A blank or null string means no error is
            // shown.
            var errorMessage = await m_passCalcRequester.SetPasswordAsync(Password).ConfigureAwait(false);

            await m_dialogServiceFactory.Get().CloseProgressAsync().ConfigureAwait(false);

            if(!string.IsNullOrWhiteSpace(errorMessage))
            {
                await m_dialogServiceFactory.Get().ShowMessageResultAsync(MESSAGE_BOX_ERROR_TITLE, errorMessage).ConfigureAwait(false);
            }

            // A refresh runs whether or not the password was accepted, which fetches a new seed
            // and clears Password again.
            RefreshDataCommandHandler();
        }
    }
}
