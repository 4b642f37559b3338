/*
 * Lets the user view and edit how the service talks to the printer, over either a serial port or
 * TCP/IP, and saves those choices back to the server. A refresh can start from
 * RefreshSettingsAsync or from a RequestRefreshPrinterCommunicationsSettingsMessage. It fetches
 * the stored user-mode settings and the local port names together, then rebuilds every option list
 * and selection on the UI thread. UpdateServerCommand writes the current selections into the
 * ServiceUserModeSettings object kept from the last refresh and saves it, so a refresh has to
 * succeed before a save can. Both paths show a progress dialog and turn server error text or
 * exceptions into message dialogs.
 */
namespace Client.ViewModel.Options
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.IO.Ports;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;
    using Client.Model.Messages;
    using Client.Services.Api;
    using Client.Services.Application;
    using Core.Communications;
    using Core.Model.Settings;
    using Core.Services.Settings;
    using Core.Windows.Wpf.ViewModels;
    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight.Threading;
    using Microsoft.Practices.ObjectBuilder2;
    using TinyMessenger;

    public class PrinterCommunicationsViewModel : ViewModelBase, IPrinterCommunicationsViewModel
    {
        /// <summary>
        /// Titles and texts for the progress and error dialogs, shared by the refresh and save
        /// paths.
        /// </summary>
        private const string PROGRESS_BAR_TITLE = "Printer Settings";
        private const string PROGRESS_BAR_ERROR_TITLE = "Printer Settings Error";
        private const string UPDATING_SETTINGS_MESSAGE = "Updating printer settings...";
        private const string RETRIEVING_SETTINGS_MESSAGE = "Retrieving printer settings...";

        /// <summary>
        /// Shown whenever a refresh or save throws; the catch blocks swallow the exception and its
        /// details never reach the user.
        /// </summary>
        private const string USER_ERROR_MESSAGE =
            "There was an error while transferring data to the server. Error has been logged.";

        /// <summary>
        /// Selection state assumed before any refresh; the constructor uses it to show the serial
        /// fields and hide the TCP ones.
        /// </summary>
        private const CommunicationMethods DEFAULT_COMMUNICATIONS_METHOD = CommunicationMethods.Serial;

        /// <summary>
        /// Fallback stored in IpAddress whenever a value fails IPAddress.TryParse.
        /// </summary>
        private const string DEFAULT_HOST = "127.0.0.1";
        /// <summary>
        /// Bounds TcpPort is clamped to, the 16-bit range of TCP port numbers.
        /// </summary>
        private const int MIN_TCP_PORT = 0;
        private const int MAX_TCP_PORT = 65535;

        private readonly IDialogServiceFactory m_dialogServiceFactory;
        private readonly ISerialPortSettingsHelper m_serialPortSettingsHelper;
        private readonly IServiceSettings m_serviceSettingsApiClient;
        private readonly ITinyMessengerHub m_tinyMessengerHub;

        /// <summary>
        /// Kept so OnDispose can unsubscribe from the hub; null once released.
        /// </summary>
        private TinyMessageSubscriptionToken m_subscriptionTokenRequestUpdateMessage;
        /// <summary>
        /// Backing field for the lazily created UpdateServerCommand.
        /// </summary>
        private RelayCommand m_updateServerCommand;

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope",
            Justification = "Handled in Cleanup method.")]
        public PrinterCommunicationsViewModel(ISerialPortSettingsHelper serialPortSettingsHelper,
            ITinyMessengerHub tinyMessengerHub,
            IDialogServiceFactory dialogServiceFactory,
            IServiceSettings serviceSettingsApiClient)
        {
            m_serialPortSettingsHelper = serialPortSettingsHelper;
            m_tinyMessengerHub = tinyMessengerHub;
            m_dialogServiceFactory = dialogServiceFactory;
            m_serviceSettingsApiClient = serviceSettingsApiClient;

            // Sets IsRs232MethodSelected true and IsTcpMethodSelected false directly, without
            // setting SelectedComMethod itself.
            UpdateComMethodStatus(DEFAULT_COMMUNICATIONS_METHOD);

            // Registers for refresh requests for the life of the instance; OnDispose releases the
            // token.
            SubscribeToMessenger(tinyMessengerHub);

            // The collections start empty and are filled only by UpdateAllSettings during a
            // refresh.
            CreateCollections();
        }

        public ObservableCollection<CommunicationMethods> ComMethods { get; private set; }

        public ObservableCollection<int> BaudRate { get; private set; }

        public ObservableCollection<string> SerialComPort { get; private set; }

        /// <summary>
        /// Created on first access and then cached. The lambda starts UpdateServerAsync without
        /// awaiting it, so the command returns at once; that method catches its own exceptions and
        /// reports them in dialogs.
        /// </summary>
        public RelayCommand UpdateServerCommand =>
            m_updateServerCommand ?? (m_updateServerCommand = new RelayCommand(() =>
                                    {
                                        UpdateServerAsync().ConfigureAwait(false);
                                    })
            );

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

        public CommunicationMethods SelectedComMethod
        {
            get => GetValue(() => SelectedComMethod);
            set
            {
                // Keeps the two visibility flags in step with the chosen method. For example,
                // TCPIP gives IsTcpMethodSelected true and IsRs232MethodSelected false, and a
                // value other than TCPIP or Serial leaves both false.
                SetValue(() => SelectedComMethod, value);
                UpdateComMethodStatus(value);
            }
        }

        public string IpAddress
        {
            get => GetValue(() => IpAddress);
            set
            {
                value = ValidateIpAddress(value);
                SetValue(() => IpAddress, value);
            }
        }

        public int TcpPort
        {
            get => GetValue(() => TcpPort);
            set
            {
                // Clamped before storing, so the property never holds a value outside the TCP port
                // range.
                value = ValidateTcpPort(value);
                SetValue(() => TcpPort, value);
            }
        }

        public bool IsRs232MethodSelected
        {
            get => GetValue(() => IsRs232MethodSelected);
            set => SetValue(() => IsRs232MethodSelected, value);
        }

        public bool IsTcpMethodSelected
        {
            get => GetValue(() => IsTcpMethodSelected);
            set => SetValue(() => IsTcpMethodSelected, value);
        }

        /// <summary>
        /// Full user-mode settings from the last refresh. Saving edits its nested printer settings
        /// in place and sends the whole object back.
        /// </summary>
        public ServiceUserModeSettings ServiceUserModeSettings
        {
            get => GetValue(() => ServiceUserModeSettings);
            set => SetValue(() => ServiceUserModeSettings, value);
        }

        /// <summary>
        /// Shows a progress dialog, loads the server settings and port names, and closes the
        /// dialog. It then shows any error text the server returned; a refresh with blank error
        /// text finishes silently.
        /// </summary>
        public async Task RefreshSettingsAsync()
        {
            try
            {
                await m_dialogServiceFactory.Get().ShowProgressAsync(PROGRESS_BAR_TITLE, RETRIEVING_SETTINGS_MESSAGE)
                                            .ConfigureAwait(false);
                // Blocks this thread until both the server call and the port lookup finish; any
                // failure surfaces as an exception handled by the catch below.
                var errorMessage = TryRefreshSettings();
                await m_dialogServiceFactory.Get().CloseProgressAsync().ConfigureAwait(false);

                // The server reports failure through this text rather than an exception, and by
                // this point the settings it returned have already been applied.
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    await m_dialogServiceFactory.Get()
                                                .ShowMessageResultAsync(PROGRESS_BAR_ERROR_TITLE,
                                                    CreateServerErrorMessage(errorMessage))
                                                .ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                // Closing the progress dialog first keeps it from staying open behind the error
                // dialog when loading fails.
                await m_dialogServiceFactory.Get().CloseProgressAsync().ConfigureAwait(false);
                await m_dialogServiceFactory.Get().ShowMessageResultAsync(PROGRESS_BAR_ERROR_TITLE, USER_ERROR_MESSAGE)
                                            .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Removes the messenger subscription so the hub stops calling into this instance; nulling
        /// the token makes repeat calls do nothing.
        /// </summary>
        protected override void OnDispose()
        {
            if (m_subscriptionTokenRequestUpdateMessage != null)
            {
                m_tinyMessengerHub.Unsubscribe<RequestRefreshPrinterCommunicationsSettingsMessage>(
                    m_subscriptionTokenRequestUpdateMessage);
                m_subscriptionTokenRequestUpdateMessage = null;
            }
        }

        private void CreateCollections()
        {
            ComMethods = new ObservableCollection<CommunicationMethods>();
            BaudRate = new ObservableCollection<int>();
            Parity = new ObservableCollection<Parity>();
            DataBits = new ObservableCollection<int>();
            StopBits = new ObservableCollection<StopBits>();
            SerialComPort = new ObservableCollection<string>();
        }

        /// <summary>
        /// Prepends a fixed explanation and a blank line to the server's error text.
        /// </summary>
        private static string CreateServerErrorMessage(string error)
        {
            return "The following server error occurred while processing printer settings.\n\n" + error;
        }

        private Task<IEnumerable<string>> GetAvailableSerialPortsAsync()
        {
            return m_serialPortSettingsHelper.GetPortNamesAsync();
        }

        private Task<(string, ServiceUserModeSettings)> GetCommunicationSettingsDataAsync()
        {
            return m_serviceSettingsApiClient.GetCurrentUserModeAsync();
        }

        private void GetDataFromServer(out string errorMessage, out ServiceUserModeSettings serviceUserModeSettings,
            out IEnumerable<string> comPorts)
        {
            // Both tasks start before the wait, so the server request and the port lookup run at
            // the same time. Task.WaitAll throws an AggregateException if either fails, and
            // RefreshSettingsAsync catches it.
            var comSettingsTask = GetCommunicationSettingsDataAsync();
            var comPortsTask = GetAvailableSerialPortsAsync();

            Task.WaitAll(comSettingsTask, comPortsTask);

            // The tasks have already completed here, so GetResult returns without waiting.
            comPorts = comPortsTask.ConfigureAwait(false).GetAwaiter().GetResult();

            (string, ServiceUserModeSettings) communicationSettings = comSettingsTask.ConfigureAwait(false).GetAwaiter().GetResult();
            // Item1 carries the server's error text and Item2 the settings.
            errorMessage = communicationSettings.Item1;
            serviceUserModeSettings = communicationSettings.Item2;
        }

        private void HandleRequestRefreshPrinterCommunicationsSettingsMessage(
            RequestRefreshPrinterCommunicationsSettingsMessage message)
        {
            // Not awaited, so the handler returns before the refresh finishes;
            // RefreshSettingsAsync handles its own exceptions.
            RefreshSettingsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Uses the collection's Contains with default equality: enums and ints compare by value,
        /// and port names compare case-sensitively, so "com1" does not match "COM1".
        /// </summary>
        private static bool IsInCollection<T>(ICollection<T> collection, T defaultValue)
        {
            return collection.Contains(defaultValue);
        }

        /// <summary>
        /// Clears before adding so a repeated refresh replaces the list instead of appending to it.
        /// </summary>
        private static void LoadCollection<T>(ICollection<T> collection, IEnumerable<T> inputData)
        {
            collection.Clear();
            inputData.ForEach(collection.Add);
        }

        private void SubscribeToMessenger(ITinyMessengerHub messengerHub)
        {
            m_subscriptionTokenRequestUpdateMessage =
                messengerHub.Subscribe<RequestRefreshPrinterCommunicationsSettingsMessage>(
                    HandleRequestRefreshPrinterCommunicationsSettingsMessage);
        }

        /// <summary>
        /// Stores the settings object for later saves, then applies it to the bound properties on
        /// the UI dispatcher. The dispatcher is needed because the earlier ConfigureAwait(false)
        /// may leave this running on a pool thread. Returns the server's error text for the caller
        /// to display.
        /// </summary>
        private string TryRefreshSettings()
        {
            GetDataFromServer(out var errorMessage, out var data, out var comPorts);

            ServiceUserModeSettings = data;
            DispatcherHelper.UIDispatcher.Invoke(() => { UpdateAllSettings(data, comPorts); });

            return errorMessage;
        }

        private Task<string> TryUpdateServerSettingsAsync()
        {
            // Copies every selection, serial and Ethernet alike, so values for the unused method
            // are saved too. Needs a prior successful refresh: while ServiceUserModeSettings is
            // still null this line throws, and UpdateServerAsync shows the generic error.
            ServiceUserModeSettings.PrinterCommunicationSettings.CommunicationMethod = SelectedComMethod;
            ServiceUserModeSettings.PrinterCommunicationSettings.SerialPortSettings.CommPort = SelectedComPort;
            ServiceUserModeSettings.PrinterCommunicationSettings.SerialPortSettings.BaudRate = SelectedBaudRate;
            ServiceUserModeSettings.PrinterCommunicationSettings.SerialPortSettings.DataBits = SelectedDataBits;
            ServiceUserModeSettings.PrinterCommunicationSettings.SerialPortSettings.StopBits = SelectedStopBits;
            ServiceUserModeSettings.PrinterCommunicationSettings.SerialPortSettings.Parity = SelectedParity;
            ServiceUserModeSettings.PrinterCommunicationSettings.EthernetSettings.IpAddress = IpAddress;
            ServiceUserModeSettings.PrinterCommunicationSettings.EthernetSettings.TcpPort = TcpPort;

            // The returned task yields the server's error text, which is blank on success.
            return m_serviceSettingsApiClient.SaveUserModeAsync(ServiceUserModeSettings);
        }

        /// <summary>
        /// Rebuilds each option list from the helper's allowed values, except the COM port list,
        /// which comes from the ports found on this machine. The stored value is selected only if
        /// its list contains it. IP address and port go through their property setters and are
        /// validated there.
        /// </summary>
        private void UpdateAllSettings(ServiceUserModeSettings serviceUserModeSettings,
            IEnumerable<string> comPorts)
        {
            UpdateSetting(serviceUserModeSettings.PrinterCommunicationSettings.CommunicationMethod,
                x => { SelectedComMethod = x; },
                ComMethods,
                m_serialPortSettingsHelper.ComMethods);

            UpdateSetting(serviceUserModeSettings.PrinterCommunicationSettings.SerialPortSettings.BaudRate,
                x => { SelectedBaudRate = x; },
                BaudRate,
                m_serialPortSettingsHelper.BaudRates);

            UpdateSetting(serviceUserModeSettings.PrinterCommunicationSettings.SerialPortSettings.Parity,
                x => { SelectedParity = x; },
                Parity,
                m_serialPortSettingsHelper.Parity);

            UpdateSetting(serviceUserModeSettings.PrinterCommunicationSettings.SerialPortSettings.DataBits,
                x => { SelectedDataBits = x; },
                DataBits,
                m_serialPortSettingsHelper.DataBits);

            UpdateSetting(serviceUserModeSettings.PrinterCommunicationSettings.SerialPortSettings.StopBits,
                x => { SelectedStopBits = x; },
                StopBits,
                m_serialPortSettingsHelper.StopBits);

            UpdateSetting(serviceUserModeSettings.PrinterCommunicationSettings.SerialPortSettings.CommPort,
                x => { SelectedComPort = x; },
                SerialComPort,
                comPorts);

            IpAddress = serviceUserModeSettings.PrinterCommunicationSettings.EthernetSettings.IpAddress;
            TcpPort = serviceUserModeSettings.PrinterCommunicationSettings.EthernetSettings.TcpPort;
        }

        private void UpdateComMethodStatus(CommunicationMethods value)
        {
            IsTcpMethodSelected = value.Equals(CommunicationMethods.TCPIP);
            IsRs232MethodSelected = value.Equals(CommunicationMethods.Serial);
        }

        /// <summary>
        /// Same dialog flow as RefreshSettingsAsync: a progress dialog while saving, then the
        /// server's error text if there is any, or the generic message if anything throws.
        /// </summary>
        private async Task UpdateServerAsync()
        {
            try
            {
                await m_dialogServiceFactory.Get().ShowProgressAsync(PROGRESS_BAR_TITLE, UPDATING_SETTINGS_MESSAGE)
                                            .ConfigureAwait(false);

                var errorMessage = await TryUpdateServerSettingsAsync().ConfigureAwait(false);
                await m_dialogServiceFactory.Get().CloseProgressAsync().ConfigureAwait(false);

                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    await m_dialogServiceFactory.Get()
                                                .ShowMessageResultAsync(PROGRESS_BAR_ERROR_TITLE,
                                                    CreateServerErrorMessage(errorMessage))
                                                .ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                await m_dialogServiceFactory.Get().CloseProgressAsync().ConfigureAwait(false);
                await m_dialogServiceFactory.Get().ShowMessageResultAsync(PROGRESS_BAR_ERROR_TITLE, USER_ERROR_MESSAGE)
                                            .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Reloads the collection, then selects the stored value if it is offered, otherwise the
        /// first item, or default(T) when the list is empty. For example, a stored baud rate of
        /// 14400 against a list of 9600 and 19200 selects 9600, and an empty port list sets the
        /// port to null.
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

        private static string ValidateIpAddress(string value)
        {
            // TryParse also accepts IPv6 text; null or empty input fails and falls back to
            // DEFAULT_HOST.
            if (IPAddress.TryParse(value, out _))
            {
                return value;
            }

            return DEFAULT_HOST;
        }

        /// <summary>
        /// Clamps instead of rejecting, so an out-of-range value is silently replaced by the
        /// nearest bound: 70000 becomes 65535 and -1 becomes 0.
        /// </summary>
        private static int ValidateTcpPort(int value)
        {
            if (value < MIN_TCP_PORT)
            {
                return MIN_TCP_PORT;
            }

            if (value > MAX_TCP_PORT)
            {
                return MAX_TCP_PORT;
            }

            return value;
        }
    }
}
