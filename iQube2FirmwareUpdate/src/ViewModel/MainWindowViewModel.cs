/*
 * Backs the main window: it holds the serial port and baud rate choices, the chosen firmware file
 * and the status text, and it starts the update. BrowseCommand sends a notification that the
 * window answers with an OpenFileMessage, and the path from that message lands in Filename.
 * ProgramCommand sets IsProgramming and starts the service on a background task. Status messages
 * update Status on the UI thread, and the completion message writes the result and clears
 * IsProgramming. IsProgramming gates both Program and Close through their can-execute checks.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System.Reflection;
using System.Windows.Input;

using Core.Windows.Wpf.ViewModels;

using iQube2FirmwareUpdate.Messages;
using iQube2FirmwareUpdate.Services;

namespace iQube2FirmwareUpdate.ViewModel
{
    /// <summary>
    /// ViewModel for the main window
    /// </summary>
    public class MainWindowViewModel : ViewModelBase, IMainWindowViewModel
    {
        /// <summary>
        /// Edits the existing collection rather than replacing it, so the binding and the surviving
        /// entries stay. Example: a list of COM1, COM3 with system ports COM3, COM4 ends as COM3,
        /// COM4.
        /// </summary>
        public async void UpdateCommPort()
        {
            try
            {
                var ports = new List<string>();

                // ConfigureAwait(false) lets the code after this resume on a pool thread, which is
                // why the collection edit below goes through the dispatcher.
                await Task.Factory.StartNew(
                    () => 
                    {
                        ports = SerialPort.GetPortNames().ToList();
                    }
                ).ConfigureAwait(false); 
                
                System.Windows.Application.Current.Dispatcher.Invoke(
                    () =>
                    {
                        // A snapshot taken before editing, used both to find ports to remove and
                        // to skip ports already listed.
                        var stalePorts = CommPortList.ToList();

                        foreach (var stalePort in stalePorts.Where(stalePort => !ports.Contains(stalePort)))
                        {
                            CommPortList.Remove(stalePort);
                        }

                        // New ports are appended at the end, so the surviving entries keep their
                        // order.
                        foreach (var port in ports.Where(port => !stalePorts.Contains(port)))
                        {
                            CommPortList.Add(port);
                        }
                    }
                );
            }
            catch (Exception)
            {
                // ports could not be read, just leave the current contents of the list alone.
            }
        }

        private readonly IMessenger m_messenger;
        private RelayCommand m_browseCommand;
        private RelayCommand m_closeCommand;
        private RelayCommand m_programCommand;
        private readonly IFirmwareUpdateService m_updateService;

        #region Construction

        /// <summary>
        /// Initializes a new instance of the MainWindowViewModel class.
        /// </summary>
        public MainWindowViewModel(IMessenger messenger, IFirmwareUpdateService updateService)
        {
            m_messenger = messenger;
            m_updateService = updateService;

            // Must be set before UpdateCommPort, which reads and edits it; that call is not
            // awaited and fills the list later.
            CommPortList = new ObservableCollection<string>();
            UpdateCommPort();

            BaudRateList = new ObservableCollection<int>()
            {
                9600, 19200, 38400, 57600, 115200, 230400
            };
            // Defaults to the top of the list, which equals the maximum baud rate the service sets
            // for the connection.
            BaudRate = 230400;

            Status = "Not Connected...";

            // Receives the path when the window's open dialog returns a file, in reply to
            // BrowseCommand.
            m_messenger.Register<OpenFileMessage>(this, msg =>
            {
                Filename = msg.Content;
            });

            m_messenger.Register<ProgrammingStatusChangeMessage>(this, UpdateStatus);

            // Ends a run: on failure it appends "Exception Message: " plus the exception's message
            // when one was sent, then clears IsProgramming.
            m_messenger.Register<ProgrammingCompleteMessage>(this,
                msg => 
                {
                    var exceptionMessage = msg.Exception != null ? $"Exception Message: " + msg.Exception.Message : "";

                    Status = msg.Status ? "Device programmed successfully." : $"Device programming error. Check for proper COM Port and USB cable per documentation.\n" + exceptionMessage;
                    IsProgramming = false;
                    // Commands re-check CanExecute only when asked; forcing that on the UI
                    // dispatcher re-enables Program and Close now that IsProgramming is false. The
                    // window's constructor initializes DispatcherHelper.
                    DispatcherHelper.UIDispatcher.Invoke(new Action(CommandManager.InvalidateRequerySuggested));
                });
        }

        #endregion Construction

        /// <summary>
        /// Cleanup all the resources and signal/delegate subscriptions that this ViewModel has.
        /// </summary>
        public override void Cleanup()
        {
            m_messenger.Unregister<OpenFileMessage>(this);
            m_messenger.Unregister<ProgrammingStatusChangeMessage>(this);

            base.Cleanup();
        }

        public ObservableCollection<string> CommPortList
        {
            get => GetValue<ObservableCollection<string>>(() => CommPortList);
            private set => SetValue(() => CommPortList, value);
        }

        public string CommPort
        {
            get => GetValue<string>(() => CommPort);
            set => SetValue(() => CommPort, value);
        }

        public ObservableCollection<int> BaudRateList
        {
            get => GetValue<ObservableCollection<int>>(() => BaudRateList);
            private set => SetValue(() => BaudRateList, value);
        }

        public int BaudRate
        {
            get => GetValue<int>(() => BaudRate);
            set => SetValue(() => BaudRate, value);
        }

        public bool IsProgramming
        {
            get => GetValue<bool>(() => IsProgramming);
            set => SetValue(() => IsProgramming, value);
        }

        public RelayCommand BrowseCommand
        {
            get
            {
                // Created on the first read and cached for later reads.
                return m_browseCommand
                    ?? (m_browseCommand = new RelayCommand(
                    () =>
                    {
                        // The window answers this by showing the open dialog.
                        m_messenger.Send(
                            new NotificationMessage(NotificationMessages.REQUEST_FIRMWARE_FILENAME));
                    }));
            }
        }

        /// <summary>
        /// Gets or sets the status text.
        /// </summary>
        public string Status
        {
            get => GetValue<string>(() => Status);
            set => SetValue(() => Status, value);
        }

        public string Filename
        {
            get => GetValue<string>(() => Filename);
            set => SetValue(() => Filename, value);
        }

        public RelayCommand ProgramCommand
        {
            get
            {
                return m_programCommand
                    ?? (m_programCommand = new RelayCommand(
                    () =>
                    {
                        // Set before the task starts, so the can-execute checks disable Program
                        // and Close at once.
                        IsProgramming = true;
                        // Not awaited; the completion message, not this task, ends the busy state.
                        // CommPort, BaudRate and Filename are read when the task runs.
                        Task.Factory.StartNew(
                            () => 
                            {
                                m_updateService.ProgramDevice(CommPort, BaudRate, Filename);
                            });
                    },
                    () => !string.IsNullOrEmpty(Filename) && !IsProgramming));
            }
        }

        /// <summary>
        /// Disabled while a run is in progress.
        /// </summary>
        public RelayCommand CloseCommand
        {
            get
            {
                return m_closeCommand
                    ?? (m_closeCommand = new RelayCommand(
                    () => Close(),
                    () => !IsProgramming));
            }
        }

        #region Public Properties

        /// <summary>
        /// Program Version
        /// </summary>
        public string Version => $"Version: {Assembly.GetExecutingAssembly().GetName().Version}";

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Status messages arrive on the service's thread; CheckBeginInvokeOnUI sets Status
        /// directly when already on the UI thread and queues it there otherwise.
        /// </summary>
        private void UpdateStatus(ProgrammingStatusChangeMessage msg)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                Status = msg.Content;
            });
        }

        #endregion Private Methods
    }
}
