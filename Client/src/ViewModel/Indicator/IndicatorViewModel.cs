/*
 * Keeps the main indicator screen in step with incoming indicator data and handles its buttons and
 * flyouts. An action repeater, started in the constructor, calls ProcessIndicatorViewModelData
 * again and again; that method takes the next item from a capacity-one observer and, on the UI
 * dispatcher, stores it as ViewModelData, swaps the print button image and asks WPF to requery
 * command state. Any failure is logged and replaced by an empty data instance. Zero and in-motion
 * clear publish command messages on the messenger hub, while print goes through the ticket API
 * client; each button is disabled until its action has run plus 150 ms. Flyouts open through the
 * flyout service, whose registered callbacks set the matching open flag and mostly publish a
 * refresh request.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Client.Model.Messages;
using Client.Services.Api;
using Client.Services.Application;
using Core.Common;
using Core.Model;
using Core.Model.Messages;
using Core.Windows.Wpf.ViewModels;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Threading;
using log4net;
using TinyMessenger;

namespace Client.ViewModel.Indicator
{
    /// <summary>
    /// The bindable properties below store their values through ViewModelBase's GetValue and
    /// SetValue, passing a lambda that names the property.
    /// </summary>
    public class IndicatorViewModel : ViewModelBase, IIndicatorViewModel
    {
        // Private Constants

        private const int INDICATOR_VIEWMODEL_DATA_OBSERVER_CAPACITY = 1;

        // Private Fields

        private readonly IFlyoutService m_flyoutService;
        /// <summary>
        /// Initialized in the constructor with INDICATOR_VIEWMODEL_DATA_OBSERVER_CAPACITY (1); only
        /// TryProcessIndicatorViewModelData reads from it, one TakeNext per repeat.
        /// </summary>
        private readonly Core.Common.IObserver<IIndicatorViewModelData> m_indicatorViewModelDataObserver;
        private readonly ILog m_logger;
        private readonly IPrintTicketApiClient m_printTicketApiClient;
        /// <summary>
        /// Set up and started in the constructor with ProcessIndicatorViewModelData as its action;
        /// disposed in Cleanup.
        /// </summary>
        private readonly IActionRepeater m_processIndicatorViewModelDataAction;
        /// <summary>
        /// Read only by UpdateRefreshRate, which exists only in DEBUG builds.
        /// </summary>
        private readonly IRefreshRateTracker m_refreshRateTracker;
        private readonly ITinyMessengerHub m_tinyMessengerHub;

        /// <summary>
        /// Each command field is filled on the first access of its property and reused afterwards,
        /// so bindings always get the same command instance.
        /// </summary>
        private RelayCommand m_inMotionClearCommand;
        private RelayCommand<FlyoutType> m_openFlyoutCommand;
        private RelayCommand m_printCommand;
        private RelayCommand m_zeroCommand;

        // Constructors

        public IndicatorViewModel(
            ILog logger,
            ITinyMessengerHub tinyMessengerHub,
            IPrintTicketApiClient printTicketApiClient,
            IActionRepeater actionRepeater,
            Core.Common.IObserver<IIndicatorViewModelData> indicatorViewModelDataObserver,
            IRefreshRateTracker refreshRateTracker,
            IFlyoutService flyoutService)
        {
            // Services are stored before the repeater is started below, because the repeated
            // ProcessIndicatorViewModelData uses the logger and the observer.
            m_logger = logger;
            m_tinyMessengerHub = tinyMessengerHub;
            m_printTicketApiClient = printTicketApiClient;
            m_refreshRateTracker = refreshRateTracker;
            m_flyoutService = flyoutService;

            // The observer must be initialized before the repeater starts, since the first repeat
            // can already call TakeNext on it.
            m_indicatorViewModelDataObserver = InitializeIndicatorViewModelDataObserver(indicatorViewModelDataObserver);
            m_processIndicatorViewModelDataAction = InitializeActionRepeater(actionRepeater);

            // Sets the starting state: an empty ViewModelData, the version text, and all three
            // buttons enabled.
            Initialize();
            // OpenFlyoutCommand depends on these registrations, because the flyout service invokes
            // the callback stored for each FlyoutType.
            InitializeFlyoutService(flyoutService);
        }

        //Public properties

        public RelayCommand InMotionClearCommand =>
            m_inMotionClearCommand ?? (m_inMotionClearCommand = new RelayCommand(() =>
            {
                // Disabling first blocks repeat clicks, and the publish and 150 ms pause run in a
                // separate task so the click handler returns at once.
                IsInMotionClearButtonEnabled = false;
                Task.Factory.StartNew(() =>
                {
                    m_tinyMessengerHub.Publish(new CommandMessage(CommandType.InMotionClear));
                    // The button stays disabled for the publish plus 150 ms and is re-enabled from
                    // inside the task.
                    Thread.Sleep(150);
                    IsInMotionClearButtonEnabled = true;
                });
            }));


        public RelayCommand PrintCommand =>
            m_printCommand ?? (m_printCommand = new RelayCommand(() =>
            {
                // The button comes back only inside the PrintAsync callback, 150 ms after that
                // callback runs; its argument s is ignored, so the outcome of the print does not
                // matter, and if the callback is never invoked the button stays disabled.
                IsPrintButtonEnabled = false;
                m_printTicketApiClient.PrintAsync(s =>
                {
                    Thread.Sleep(150);
                    IsPrintButtonEnabled = true;
                });
            }));

        //Public Properties

        public RelayCommand<FlyoutType> OpenFlyoutCommand
            => m_openFlyoutCommand ?? (m_openFlyoutCommand = new RelayCommand<FlyoutType>(x => { m_flyoutService.Open(x); }));

        /// <summary>
        /// Set to true only by the DEBUG-only SetEnableRefreshRateHz.
        /// </summary>
        public bool EnableRefreshRateHz
        {
            get => GetValue(() => EnableRefreshRateHz);
            set => SetValue(() => EnableRefreshRateHz, value);
        }

        /// <summary>
        /// The Is…FlyoutOpen flags are written by the callbacks registered in
        /// InitializeFlyoutService, using the open state the flyout service passes in.
        /// </summary>
        public bool IsCalibrationFlyoutOpen
        {
            get => GetValue(() => IsCalibrationFlyoutOpen);
            set => SetValue(() => IsCalibrationFlyoutOpen, value);
        }

        public bool IsDiagnosticFlyoutOpen
        {
            get => GetValue(() => IsDiagnosticFlyoutOpen);
            set => SetValue(() => IsDiagnosticFlyoutOpen, value);
        }

        public bool IsScaleCommunicationsFlyoutOpen
        {
            get => GetValue(() => IsScaleCommunicationsFlyoutOpen);
            set => SetValue(() => IsScaleCommunicationsFlyoutOpen, value);
        }

        public bool IsMiniIndicatorSettingsFlyoutOpen
        {
            get => GetValue(() => IsMiniIndicatorSettingsFlyoutOpen);
            set => SetValue(() => IsMiniIndicatorSettingsFlyoutOpen, value);
        }

        public bool IsPrinterCommunicationsFlyoutOpen
        {
            get => GetValue(() => IsPrinterCommunicationsFlyoutOpen);
            set => SetValue(() => IsPrinterCommunicationsFlyoutOpen, value);
        }

        public bool IsUserModeFlyoutOpen
        {
            get => GetValue(() => IsUserModeFlyoutOpen);
            set => SetValue(() => IsUserModeFlyoutOpen, value);
        }

        public bool IsTerminalFlyoutOpen
        {
            get => GetValue(() => IsTerminalFlyoutOpen);
            set => SetValue(() => IsTerminalFlyoutOpen, value);
        }

        public bool IsSaveAndRestoreFlyoutOpen
        {
            get => GetValue(() => IsSaveAndRestoreFlyoutOpen);
            set => SetValue(() => IsSaveAndRestoreFlyoutOpen, value);
        }

        public bool IsJBoxTypeFlyoutOpen
        {
            get => GetValue(() => IsJBoxTypeFlyoutOpen);
            set => SetValue(() => IsJBoxTypeFlyoutOpen, value);
        }

        public bool IsScaleSettingsFlyoutOpen
        {
            get => GetValue(() => IsScaleSettingsFlyoutOpen);
            set => SetValue(() => IsScaleSettingsFlyoutOpen, value);
        }

        public bool IsScaleTestFlyoutOpen
        {
            get => GetValue(() => IsScaleTestFlyoutOpen);
            set => SetValue(() => IsScaleTestFlyoutOpen, value);
        }

        public bool IsOptionsFlyoutOpen
        {
            get => GetValue(() => IsOptionsFlyoutOpen);
            set => SetValue(() => IsOptionsFlyoutOpen, value);
        }

        public bool IsMenuFlyoutOpen
        {
            get => GetValue(() => IsMenuFlyoutOpen);
            set => SetValue(() => IsMenuFlyoutOpen, value);
        }

        /// <summary>
        /// Cleared by ZeroCommand and set again by its task after the publish and the 150 ms pause.
        /// </summary>
        public bool IsZeroButtonEnabled
        {
            get => GetValue(() => IsZeroButtonEnabled);
            set => SetValue(() => IsZeroButtonEnabled, value);
        }

        public bool IsInMotionClearButtonEnabled
        {
            get => GetValue(() => IsInMotionClearButtonEnabled);
            set => SetValue(() => IsInMotionClearButtonEnabled, value);
        }

        /// <summary>
        /// Holds the tracker's Kick result rounded to a whole number; written only by the
        /// DEBUG-only UpdateRefreshRate.
        /// </summary>
        public decimal RefreshRateHz
        {
            get => GetValue(() => RefreshRateHz);
            set => SetValue(() => RefreshRateHz, value);
        }

        /// <summary>
        /// The setter is private; Initialize sets the value once from the executing assembly's
        /// version.
        /// </summary>
        public string SoftwareVersionNumber
        {
            get => GetValue(() => SoftwareVersionNumber);
            private set => SetValue(() => SoftwareVersionNumber, value);
        }

        public bool IsPrintButtonEnabled
        {
            get => GetValue(() => IsPrintButtonEnabled);
            set => SetValue(() => IsPrintButtonEnabled, value);
        }

        /// <summary>
        /// Replaced as a whole by each processed item; a failed update replaces it with a new empty
        /// IndicatorViewModelData instead.
        /// </summary>
        public IIndicatorViewModelData ViewModelData
        {
            get => GetValue(() => ViewModelData);
            set => SetValue(() => ViewModelData, value);
        }

        public RelayCommand ZeroCommand =>
            m_zeroCommand ?? (m_zeroCommand = new RelayCommand(() =>
            {
                // Same pattern as in-motion clear: disable, publish on a task, wait 150 ms,
                // re-enable.
                IsZeroButtonEnabled = false;
                Task.Factory.StartNew(() =>
                {
                    m_tinyMessengerHub.Publish(new CommandMessage(CommandType.Zero));
                    Thread.Sleep(150);
                    IsZeroButtonEnabled = true;
                });
            }));

        // Public Routines

        public override void Cleanup()
        {
            // Disposes the observer and the repeater set up in the constructor; OnDispose also
            // reaches this method, so both ways of tearing down release them.
            m_indicatorViewModelDataObserver?.Dispose();
            m_processIndicatorViewModelDataAction?.Dispose();

            base.Cleanup();
        }

        public void ProcessIndicatorViewModelData()
        {
            try
            {
                // Any exception from taking or applying data, including one thrown back through
                // the dispatcher Invoke, is logged here and does not leave this method.
                TryProcessIndicatorViewModelData();
            }
            catch (Exception e)
            {
                m_logger.Error(e);
                // This fallback assignment runs on whatever thread called
                // ProcessIndicatorViewModelData, not through the UI dispatcher.
                ViewModelData = new IndicatorViewModelData();
            }
        }

        // Protected Routines

        protected override void OnDispose()
        {
            // Cleanup runs before base.OnDispose, so the observer and repeater are released first.
            Cleanup();

            base.OnDispose();
        }

        // Private Static Routines

        private static string GetSoftwareVersionNumber()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        // Private Routines

        private void Initialize()
        {
            // An empty IndicatorViewModelData gives bindings an object to read before the first
            // item arrives.
            InvalidateIndicatorData();
            SoftwareVersionNumber = GetSoftwareVersionNumber();
            IsZeroButtonEnabled = true;
            IsPrintButtonEnabled = true;
            IsInMotionClearButtonEnabled = true;
        }

        private IActionRepeater InitializeActionRepeater(IActionRepeater actionRepeater)
        {
            // Start is called here, so repeated processing begins while the constructor is still
            // running.
            actionRepeater.Initialize(ProcessIndicatorViewModelData, 60);
            actionRepeater.Start();

            return actionRepeater;
        }

        private void InitializeFlyoutService(IFlyoutService flyoutService)
        {
            // Each callback copies the open state into its flag and publishes its request message
            // on both opening and closing, because x is never checked.
            flyoutService.Add(FlyoutType.Calibration, x =>
            {
                IsCalibrationFlyoutOpen = x;
                m_tinyMessengerHub.Publish(new RequestCalibrationViewMessage());
            });

            flyoutService.Add(FlyoutType.Diagnostics, x =>
            {
                IsDiagnosticFlyoutOpen = x;
                m_tinyMessengerHub.Publish(new RequestDiagnosticViewMessage());
            });

            flyoutService.Add(FlyoutType.ScaleCommunicationsSettings, x =>
            {
                IsScaleCommunicationsFlyoutOpen = x;
                m_tinyMessengerHub.Publish(new RequestRefreshScaleCommunicationsSettingsMessage());
            });

            flyoutService.Add(FlyoutType.MiniIndicatorSettings, x =>
            {
                IsMiniIndicatorSettingsFlyoutOpen = x;
                m_tinyMessengerHub.Publish(new RequestRefreshMiniIndicatorSettingsMessage());
            });

            flyoutService.Add(FlyoutType.PrinterCommunicationsSettings, x =>
            {
                IsPrinterCommunicationsFlyoutOpen = x;
                m_tinyMessengerHub.Publish(new RequestRefreshPrinterCommunicationsSettingsMessage());
            });

            flyoutService.Add(FlyoutType.UserMode, x =>
            {
                IsUserModeFlyoutOpen = x;
                m_tinyMessengerHub.Publish(new RequestRefreshUserModeSettingsMessage());
            });

            flyoutService.Add(FlyoutType.JBoxType, x =>
            {
                IsJBoxTypeFlyoutOpen = x;
                m_tinyMessengerHub.Publish(new RequestRefreshJBoxTypeMessage());
            });

            flyoutService.Add(FlyoutType.ScaleSettings, x =>
            {
                IsScaleSettingsFlyoutOpen = x;
                m_tinyMessengerHub.Publish(new RequestRefreshScaleSettingsMessage());
            });

            flyoutService.Add(FlyoutType.ScaleTest, x =>
            {
                IsScaleTestFlyoutOpen = x;
                m_tinyMessengerHub.Publish(new RequestRefreshScaleTestMessage());
            });

            flyoutService.Add(FlyoutType.Terminal, x =>
            {
                IsTerminalFlyoutOpen = x;
                m_tinyMessengerHub.Publish(new RequestRefreshTerminalMessage());
            });

            // SaveAndRestore and Menu only track their open flag and publish nothing.
            flyoutService.Add(FlyoutType.SaveAndRestore, x =>
            {
                IsSaveAndRestoreFlyoutOpen = x;
            });

            flyoutService.Add(FlyoutType.Menu, x =>
            {
                IsMenuFlyoutOpen = x;
            });
        }

        private static Core.Common.IObserver<IIndicatorViewModelData>
            InitializeIndicatorViewModelDataObserver(Core.Common.IObserver<IIndicatorViewModelData> observer)
        {
            // The capacity passed here is the constant 1.
            observer.Initialize(INDICATOR_VIEWMODEL_DATA_OBSERVER_CAPACITY);

            return observer;
        }

        private void InvalidateIndicatorData()
        {
            ViewModelData = new IndicatorViewModelData();
        }

        private static bool IsValidData(IIndicatorViewModelData indicatorViewModelData)
        {
            // Data counts as valid unless its ForkliftMode is Unparsable; every other mode returns
            // true.
            return indicatorViewModelData.ForkliftMode != Core.Enums.ForkliftMode.Unparsable;
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method are compiled only when DEBUG is
        /// defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void SetEnableRefreshRateHz()
        {
            EnableRefreshRateHz = true;
        }

        private void TryProcessIndicatorViewModelData()
        {
            // The item is taken before the dispatcher call, so it is consumed even if it is never
            // applied.
            var indicatorViewModelData = m_indicatorViewModelDataObserver.TakeNext();

            // If UIDispatcher is null, the whole update is skipped and the item taken above is
            // dropped.
            DispatcherHelper.UIDispatcher?
                .Invoke(() =>
                {
                    ViewModelData = indicatorViewModelData;

                    // IsPrintable picks which image is copied under the "PrintButtonMainIndicator"
                    // key: true copies "PrintButtonActiveMainIndicator", false copies
                    // "PrintButtonInactiveMainIndicator".
                    UpdateDynamicResource("PrintButtonMainIndicator",
                        ViewModelData.IsPrintable
                            ? "PrintButtonActiveMainIndicator"
                            : "PrintButtonInactiveMainIndicator");

                    // Makes WPF query CanExecute on commands again, so command-bound controls
                    // reflect the new data.
                    CommandManager.InvalidateRequerySuggested();
                });
        }

        private static void UpdateDynamicResource(string currentImage, string newImage)
        {
            // This Invoke is nested inside the one in TryProcessIndicatorViewModelData;
            // Dispatcher.Invoke called from the UI thread runs the delegate immediately.
            DispatcherHelper.UIDispatcher?
                .Invoke(() =>
                {
                    if (Application.Current != null)
                    {
                        // FindResource throws when the key is missing, and the exception travels
                        // back through both Invoke calls to ProcessIndicatorViewModelData's catch;
                        // replacing the entry under currentImage updates elements that refer to
                        // that key as a DynamicResource.
                        var bitmapImage = Application.Current.FindResource(newImage);
                        Application.Current.Resources[currentImage] = bitmapImage;
                    }
                });
        }

        [Conditional("DEBUG")]
        private void UpdateRefreshRate(bool isValid)
        {
            // decimal.Round to 0 places uses banker's rounding, so a Kick result of 2.5 gives 2
            // and 3.5 gives 4.
            RefreshRateHz = decimal.Round(m_refreshRateTracker.Kick(isValid), 0);
        }
    }
}
