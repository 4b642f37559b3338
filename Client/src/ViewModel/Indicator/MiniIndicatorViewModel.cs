/*
 * Keeps a smaller indicator display in step with incoming indicator data and runs its zero,
 * in-motion clear and print buttons. An action repeater, started in the constructor, calls
 * ProcessIndicatorViewModelData, which takes the next item from a capacity-one observer and, on
 * the UI dispatcher, stores it as ViewModelData, swaps the print button image and asks WPF to
 * requery commands; any failure is logged and replaced by an empty data instance. Zero and
 * in-motion clear enqueue CommandRequests with a 500 ms response timeout on the command
 * dispatcher, and print goes through the ticket API client. Each button is disabled for its action
 * plus 150 ms, and Cleanup or disposal releases the observer and the repeater.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Core.Common;
using Core.IO;
using Core.Model;
using Core.Windows.Wpf.ViewModels;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Threading;
using log4net;
using Client.Services.Api;

namespace Client.ViewModel.Indicator
{
    /// <summary>
    /// The bindable properties store their values through ViewModelBase's GetValue and SetValue,
    /// passing a lambda that names the property.
    /// </summary>
    public class MiniIndicatorViewModel : ViewModelBase, IMiniIndicatorViewModel
    {
        // Private Constants

        private const int INDICATOR_VIEWMODEL_DATA_OBSERVER_CAPACITY = 1;

        // Private Readonly Fields
        private readonly Core.Common.IObserver<IIndicatorViewModelData> m_indicatorViewModelDataObserver;
        /// <summary>
        /// Receives the zero and in-motion clear requests; the result of EnqueueRequestAsync is
        /// neither awaited nor read.
        /// </summary>
        private readonly ICommandDispatcher m_commandDispatcher;
        private readonly IPrintTicketApiClient m_printTicketApiClient;
        private readonly IActionRepeater m_processIndicatorViewModelDataAction;
        private readonly ILog m_logger;

        // Private Fields
        private RelayCommand m_zeroCommand;
        /// <summary>
        /// Command fields are filled on first access and reused afterwards.
        /// </summary>
        private RelayCommand m_printCommand;
        private RelayCommand m_inMotionClearCommand;

        // Constructors

        public MiniIndicatorViewModel(
            ILog logger,
            ICommandDispatcher commandDispatcher,
            IActionRepeater actionRepeater,
            Core.Common.IObserver<IIndicatorViewModelData> indicatorViewModelDataObserver,
            IPrintTicketApiClient printTicketApiClient)
        {
            // The repeater is started here, before the logger, command dispatcher and print client
            // fields below are assigned; ProcessIndicatorViewModelData uses the logger in its
            // catch.
            m_indicatorViewModelDataObserver = InitializeIndicatorViewModelDataObserver(indicatorViewModelDataObserver);
            m_processIndicatorViewModelDataAction = InitializeActionRepeater(actionRepeater);

            m_logger = logger;
            m_commandDispatcher = commandDispatcher;
            m_printTicketApiClient = printTicketApiClient;

            // Enables the three buttons, then sets an empty ViewModelData.
            Initialize();
        }

        // Public Commands

        public RelayCommand PrintCommand =>
            m_printCommand ?? (m_printCommand = new RelayCommand(() =>
            {
                IsPrintButtonEnabled = false;
                m_printTicketApiClient.PrintAsync(s =>
                {
                    // The button is re-enabled only from the PrintAsync callback, 150 ms after it
                    // runs; the result s is ignored.
                    Thread.Sleep(150);
                    IsPrintButtonEnabled = true;
                });
            }));

        // Public Properties

        public IIndicatorViewModelData ViewModelData
        {
            // Replaced by each processed item, or by a new empty IndicatorViewModelData after a
            // failure.
            get => GetValue(() => ViewModelData);
            set => SetValue(() => ViewModelData, value);
        }

        public RelayCommand ZeroCommand =>
            m_zeroCommand ?? (m_zeroCommand = new RelayCommand(() =>
            {
                // The 150 ms wait starts right after enqueueing, not after a response or the 500
                // ms timeout, because the enqueue is not awaited.
                IsZeroButtonEnabled = false;
                Task
                    .Factory
                    .StartNew(() =>
                    {
                        var request = CreateCommandRequest(CommandType.Zero);
                        m_commandDispatcher.EnqueueRequestAsync(request);
                        Thread.Sleep(150);
                        IsZeroButtonEnabled = true;
                    });
            }));

        public bool IsZeroButtonEnabled
        {
            get => GetValue(() => IsZeroButtonEnabled);
            set => SetValue(() => IsZeroButtonEnabled, value);
        }

        public bool IsPrintButtonEnabled
        {
            get => GetValue(() => IsPrintButtonEnabled);
            set => SetValue(() => IsPrintButtonEnabled, value);
        }

        public bool IsInMotionClearButtonEnabled
        {
            get => GetValue(() => IsInMotionClearButtonEnabled);
            set => SetValue(() => IsInMotionClearButtonEnabled, value);
        }

        public RelayCommand InMotionClearCommand =>
            m_inMotionClearCommand ??
            (m_inMotionClearCommand = new RelayCommand(() =>
            {
                // Same pattern as zero, with CommandType.InMotionClear.
                IsInMotionClearButtonEnabled = false;
                Task
                    .Factory
                    .StartNew(() =>
                    {
                        var request = CreateCommandRequest(CommandType.InMotionClear);
                        m_commandDispatcher.EnqueueRequestAsync(request);
                        Thread.Sleep(150);
                        IsInMotionClearButtonEnabled = true;
                    });
            }));

        // Public Routines

        public override void Cleanup()
        {
            // Disposes the observer and repeater created in the constructor; OnDispose also routes
            // here.
            m_indicatorViewModelDataObserver?.Dispose();
            m_processIndicatorViewModelDataAction?.Dispose();

            base.Cleanup();
        }

        public void ProcessIndicatorViewModelData()
        {
            try
            {
                // Any exception, including one thrown back through the dispatcher Invoke, is
                // logged, and the fallback assignment runs on the calling thread.
                TryProcessIndicatorViewModelData();
            }
            catch (Exception e)
            {
                m_logger.Error(e);
                ViewModelData = new IndicatorViewModelData();
            }
        }

        // Protected Routines

        protected override void OnDispose()
        {
            Cleanup();

            base.OnDispose();
        }

        // Private Static Routines

        private static CommandRequest CreateCommandRequest(CommandType command)
        {
            // Only CommandType and a 500 ms ResponseTimeout are set; other CommandRequest members
            // keep their defaults.
            return new CommandRequest
            {
                CommandType = command,
                ResponseTimeout = TimeSpan.FromMilliseconds(500)
            };
        }

        // Private Routines

        private void Initialize()
        {
            InitializeButtons();
            InvalidateIndicatorData();
        }

        private IActionRepeater InitializeActionRepeater(IActionRepeater actionRepeater)
        {
            // Start is called here, so processing begins during construction.
            actionRepeater.Initialize(ProcessIndicatorViewModelData, 60);
            actionRepeater.Start();

            return actionRepeater;
        }

        private void InitializeButtons()
        {
            IsZeroButtonEnabled = true;
            IsPrintButtonEnabled = true;
            IsInMotionClearButtonEnabled = true;
        }

        private static Core.Common.IObserver<IIndicatorViewModelData> InitializeIndicatorViewModelDataObserver(
            Core.Common.IObserver<IIndicatorViewModelData> observer)
        {
            // The capacity passed here is the constant 1.
            observer.Initialize(INDICATOR_VIEWMODEL_DATA_OBSERVER_CAPACITY);

            return observer;
        }

        private void InvalidateIndicatorData()
        {
            ViewModelData = new IndicatorViewModelData();
        }

        private void TryProcessIndicatorViewModelData()
        {
            // The item is consumed here even if the dispatcher is missing and the update below
            // never runs.
            var indicatorViewModelData = m_indicatorViewModelDataObserver.TakeNext();

            DispatcherHelper
                .UIDispatcher?
                .Invoke(() =>
                {
                    ViewModelData = indicatorViewModelData;

                    // IsPrintable picks whether "PrintButtonActiveMiniIndicator" or
                    // "PrintButtonInactiveMiniIndicator" is copied under the
                    // "PrintButtonMiniIndicator" key.
                    UpdateDynamicResource("PrintButtonMiniIndicator",
                        ViewModelData.IsPrintable
                            ? "PrintButtonActiveMiniIndicator"
                            : "PrintButtonInactiveMiniIndicator");

                    // Makes WPF query CanExecute again so command-bound controls reflect the new
                    // data.
                    CommandManager.InvalidateRequerySuggested();
                });
        }

        private static void UpdateDynamicResource(string currentImage, string newImage)
        {
            DispatcherHelper
                .UIDispatcher?
                .Invoke(() =>
                {
                    if (Application.Current != null)
                    {
                        // FindResource throws on a missing key, and
                        // ProcessIndicatorViewModelData's catch handles it; elements that use
                        // currentImage as a DynamicResource pick up the replacement.
                        var bitmapImage = Application.Current.FindResource(newImage);
                        Application.Current.Resources[currentImage] = bitmapImage;
                    }
                });
        }
    }
}
