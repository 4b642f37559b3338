/*
 * Lets the user choose the serial port settings used to talk to the scale, loading them from the
 * server and sending them back. A refresh can start from RefreshSettingsAsync or from a
 * RequestRefreshScaleCommunicationsSettingsMessage. It fetches the stored settings and the local
 * port names together, then rebuilds the option lists and selections on the UI thread. When a port
 * is selected, ConnectCommand saves the selections as a serial configuration and then calls the
 * reset-indicator client. Each path wraps its work in a progress dialog and replaces any exception
 * with one generic error message.
 */
namespace Client.ViewModel.Options
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.IO.Ports;
    using System.Linq;
    using System.Threading.Tasks;
    using Client.Model.Messages;
    using Client.Services.Api;
    using Client.Services.Application;
    using Core.Communications;
    using Core.Windows.Wpf.ViewModels;
    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight.Threading;
    using Microsoft.Practices.ObjectBuilder2;
    using TinyMessenger;

    public class ScaleCommunicationsViewModel : ViewModelBase, IScaleCommunicationsViewModel
    {
        /// <summary>
        /// Titles and texts for the progress and error dialogs.
        /// </summary>
        private const string PROGRESS_BAR_TITLE = "Scale Port";
        private const string PROGRESS_BAR_ERROR_TITLE = "Scale Port Error";
        private const string UPDATING_SETTINGS_MESSAGE = "Updating scale settings...";
        private const string RETRIEVING_SETTINGS_MESSAGE = "Retrieving scale settings...";

        /// <summary>
        /// Shown for any exception during refresh or connect; the exception details are not shown.
        /// </summary>
        private const string USER_ERROR_MESSAGE =
            "There was an error while transferring data to the server. Error has been logged.";

        private readonly IDialogServiceFactory m_dialogServiceFactory;
        private readonly IResetIndicatorApiClient m_resetIndicatorApiClient;
        private readonly IScaleCommunicationsSettingsApiClient m_scaleCommunicationsSettingsApiClient;
        private readonly ISerialPortSettingsHelper m_serialPortSettingsHelper;
        private readonly ITinyMessengerHub m_tinyMessengerHub;
        /// <summary>
        /// Backing field for the lazily created ConnectCommand.
        /// </summary>
        private RelayCommand m_connectCommand;

        /// <summary>
        /// Kept so Cleanup can unsubscribe; null once released.
        /// </summary>
        private TinyMessageSubscriptionToken m_subscriptionTokenRequestUpdateMessage;

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Handled in Cleanup method.")]
        public ScaleCommunicationsViewModel(ISerialPortSettingsHelper serialPortSettingsHelper,
            ITinyMessengerHub tinyMessengerHub,
            IDialogServiceFactory dialogServiceFactory,
            IResetIndicatorApiClient resetIndicatorApiClient,
            IScaleCommunicationsSettingsApiClient scaleCommunicationsSettingsApiClient)
        {
            m_serialPortSettingsHelper = serialPortSettingsHelper;
            m_tinyMessengerHub = tinyMessengerHub;
            m_dialogServiceFactory = dialogServiceFactory;
            m_resetIndicatorApiClient = resetIndicatorApiClient;
            m_scaleCommunicationsSettingsApiClient = scaleCommunicationsSettingsApiClient;

            SubscribeToMessenger(tinyMessengerHub);

            CreateCollections();
        }

        /// <summary>
        /// Unsubscribes from refresh requests so the hub stops calling this instance; nulling the
        /// token makes further calls do nothing.
        /// </summary>
        public override void Cleanup()
        {
            if (m_subscriptionTokenRequestUpdateMessage != null)
            {
                m_tinyMessengerHub.Unsubscribe<RequestRefreshScaleCommunicationsSettingsMessage>(
                    m_subscriptionTokenRequestUpdateMessage);
                m_subscriptionTokenRequestUpdateMessage = null;
            }
        }

        public ObservableCollection<int> BaudRate { get; private set; }

        public ObservableCollection<string> SerialComPort { get; private set; }

        /// <summary>
        /// Created once and then cached. A null or empty SelectedComPort makes the command do
        /// nothing and show no message; this is the state after a refresh that found no ports,
        /// because the port selection then falls back to null.
        /// </summary>
        public RelayCommand ConnectCommand =>
            m_connectCommand ?? (m_connectCommand = new RelayCommand(async () =>
                                {
                                    if (IsSettingsValid(SelectedComPort))
                                    {
                                        await ConnectAsync().ConfigureAwait(false);
                                    }
                                }));

        public ObservableCollection<int> DataBits { get; private set; }

        public ObservableCollection<Parity> Parity { get; private set; }

        public int SelectedBaudRate
        {
            get => GetValue(() => SelectedBaudRate);
            set => SetValue(() => SelectedBaudRate, value);
        }

        public string SelectedComPort
        {
            get => GetValue(() => SelectedComPort);
            set => SetValue(() => SelectedComPort, value);
        }

        public int SelectedDataBits
        {
            get => GetValue(() => SelectedDataBits);
            set => SetValue(() => SelectedDataBits, value);
        }

        public Parity SelectedParity
        {
            get => GetValue(() => SelectedParity);
            set => SetValue(() => SelectedParity, value);
        }

        public StopBits SelectedStopBits
        {
            get => GetValue(() => SelectedStopBits);
            set => SetValue(() => SelectedStopBits, value);
        }

        public ObservableCollection<StopBits> StopBits { get; private set; }

        /// <summary>
        /// The scale settings call returns no error text, so only exceptions produce an error
        /// dialog here.
        /// </summary>
        public async Task RefreshSettingsAsync()
        {
            try
            {
                await m_dialogServiceFactory.Get().ShowProgressAsync(PROGRESS_BAR_TITLE, RETRIEVING_SETTINGS_MESSAGE)
                                            .ConfigureAwait(false);
                // Blocks until the server settings and port names are both loaded, and the
                // collections are refilled on the UI thread before this returns.
                TryRefreshSettings();
                await m_dialogServiceFactory.Get().CloseProgressAsync().ConfigureAwait(false);
            }
            catch (Exception)
            {
                await m_dialogServiceFactory.Get().CloseProgressAsync().ConfigureAwait(false);
                await m_dialogServiceFactory.Get().ShowMessageResultAsync(PROGRESS_BAR_ERROR_TITLE, USER_ERROR_MESSAGE)
                                            .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// TryConnectAsync opens the progress dialog but does not close it. The finally block
        /// closes it after a success; after a failure it runs once the catch has closed the dialog
        /// and shown the error.
        /// </summary>
        private async Task ConnectAsync()
        {
            try
            {
                await TryConnectAsync().ConfigureAwait(false);
            }
            catch (Exception)
            {
                await m_dialogServiceFactory.Get().CloseProgressAsync().ConfigureAwait(false);
                await m_dialogServiceFactory.Get().ShowMessageResultAsync(PROGRESS_BAR_ERROR_TITLE, USER_ERROR_MESSAGE)
                                            .ConfigureAwait(false);
            }
            finally
            {
                await m_dialogServiceFactory.Get().CloseProgressAsync().ConfigureAwait(false);
            }
        }

        private void CreateCollections()
        {
            BaudRate = new ObservableCollection<int>();
            Parity = new ObservableCollection<Parity>();
            DataBits = new ObservableCollection<int>();
            StopBits = new ObservableCollection<StopBits>();
            SerialComPort = new ObservableCollection<string>();
        }

        private Task<IEnumerable<string>> GetAvailableSerialPortsAsync()
        {
            return m_serialPortSettingsHelper.GetPortNamesAsync();
        }

        /// <summary>
        /// The result reaches UpdateAllSettings as ICommunicationsSettings.
        /// </summary>
        private Task<CommunicationSettingsData> GetCommunicationSettingsDataAsync()
        {
            return m_scaleCommunicationsSettingsApiClient.GetAsync();
        }

        private void GetDataFromServer(out CommunicationSettingsData data, out IEnumerable<string> comPorts)
        {
            // Both lookups start before the wait, so they run at the same time. Task.WaitAll
            // throws an AggregateException if either fails, and RefreshSettingsAsync catches it.
            var comSettingsTask = GetCommunicationSettingsDataAsync();
            var comPortsTask = GetAvailableSerialPortsAsync();

            Task.WaitAll(comSettingsTask, comPortsTask);

            data = comSettingsTask.ConfigureAwait(false).GetAwaiter().GetResult();
            comPorts = comPortsTask.ConfigureAwait(false).GetAwaiter().GetResult();
        }

        private void HandleRequestUpdateSerialPortSettingsMessage(
            RequestRefreshScaleCommunicationsSettingsMessage message)
        {
            // Not awaited; RefreshSettingsAsync catches its own exceptions.
            RefreshSettingsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Default equality, so port names match case-sensitively; "com1" does not match "COM1".
        /// </summary>
        private static bool IsInCollection<T>(ICollection<T> collection, T defaultValue)
        {
            return collection.Contains(defaultValue);
        }

        /// <summary>
        /// Only null and empty fail, so a whitespace-only port name still passes.
        /// </summary>
        private static bool IsSettingsValid(string setting)
        {
            return !string.IsNullOrEmpty(setting);
        }

        /// <summary>
        /// Clearing first keeps a repeated refresh from duplicating items.
        /// </summary>
        private static void LoadCollection<T>(ICollection<T> collection, IEnumerable<T> inputData)
        {
            collection.Clear();
            inputData.ForEach(collection.Add);
        }

        private void SubscribeToMessenger(ITinyMessengerHub messengerHub)
        {
            m_subscriptionTokenRequestUpdateMessage =
                messengerHub.Subscribe<RequestRefreshScaleCommunicationsSettingsMessage>(
                    HandleRequestUpdateSerialPortSettingsMessage);
        }

        /// <summary>
        /// Reset runs only after the update has completed without throwing, so a failed save skips
        /// it.
        /// </summary>
        private async Task TryConnectAsync()
        {
            await m_dialogServiceFactory.Get().ShowProgressAsync(PROGRESS_BAR_TITLE, UPDATING_SETTINGS_MESSAGE)
                                        .ConfigureAwait(false);

            await UpdateCommunicationsSettingsAsync().ConfigureAwait(false);
            m_resetIndicatorApiClient.Reset();
        }

        /// <summary>
        /// UpdateAllSettings changes bound collections, so it is marshalled to the UI dispatcher;
        /// after the earlier ConfigureAwait(false), this may be running on a pool thread.
        /// </summary>
        private void TryRefreshSettings()
        {
            GetDataFromServer(out var data, out var comPorts);

            DispatcherHelper.UIDispatcher.Invoke(() => { UpdateAllSettings(data, comPorts); });
        }

        /// <summary>
        /// Every list comes from the helper except the port list, which uses the ports found on
        /// this machine. Each selection keeps the stored value only if its list offers it.
        /// </summary>
        private void UpdateAllSettings(ICommunicationsSettings communicationSettings, IEnumerable<string> comPorts)
        {
            UpdateSetting(communicationSettings.BaudRate,
                          x => { SelectedBaudRate = x; },
                          BaudRate,
                          m_serialPortSettingsHelper.BaudRates);

            UpdateSetting(communicationSettings.Parity,
                          x => { SelectedParity = x; },
                          Parity,
                          m_serialPortSettingsHelper.Parity);

            UpdateSetting(communicationSettings.DataBits,
                          x => { SelectedDataBits = x; },
                          DataBits,
                          m_serialPortSettingsHelper.DataBits);

            UpdateSetting(communicationSettings.StopBits,
                          x => { SelectedStopBits = x; },
                          StopBits,
                          m_serialPortSettingsHelper.StopBits);

            UpdateSetting(communicationSettings.CommPort,
                          x => { SelectedComPort = x; },
                          SerialComPort,
                          comPorts);
        }

        /// <summary>
        /// The method is always sent as Serial, whatever the server held before; only the five
        /// serial fields come from the selections.
        /// </summary>
        private Task UpdateCommunicationsSettingsAsync()
        {
            var parity = SelectedParity;
            var stopBits = SelectedStopBits;

            var communicationsData = new CommunicationSettingsData
            {
                CommMethod = CommunicationMethods.Serial,
                CommPort = SelectedComPort,
                BaudRate = SelectedBaudRate,
                DataBits = SelectedDataBits,
                Parity = parity,
                StopBits = stopBits
            };

            return m_scaleCommunicationsSettingsApiClient.UpdateAsync(communicationsData);
        }

        /// <summary>
        /// Falls back to the first item, or to default(T) when the list is empty. For example, a
        /// stored parity missing from the list selects the list's first parity, and an empty port
        /// list leaves SelectedComPort null.
        /// </summary>
        private static void UpdateSetting<T>(T value,
            Action<T> selectedValue,
            ICollection<T> observableCollection,
            IEnumerable<T> values)
        {
            LoadCollection(observableCollection, values);

            if (IsInCollection(observableCollection, value))
            {
                selectedValue.Invoke(value);
            }
            else
            {
                selectedValue.Invoke(observableCollection.FirstOrDefault());
            }
        }
    }
}
