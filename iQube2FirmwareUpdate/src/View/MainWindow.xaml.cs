using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

using Microsoft.Win32;

using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

using Core.Windows.Wpf.Services;

using iQube2FirmwareUpdate.ViewModel;
using iQube2FirmwareUpdate.Messages;

namespace iQube2FirmwareUpdate.View
{
    /// <summary>
    /// MainWindow of the application
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Fields

        /// <summary>
        /// Messenger instance to communicate with ViewModel
        /// </summary>
        private readonly IMessenger m_messenger;

        #endregion Fields

        #region Construction

        /// <summary>
        /// Standard constructor used to instantiate the form which will act
        /// as the main UI for the application
        /// </summary>
        public MainWindow(IWindowPositionManager positionManager, IMessenger messenger)
        {
            //setup the form and view model
            InitializeComponent();
            // Captures the UI dispatcher so later status updates from worker threads can be
            // marshalled back to it.
            DispatcherHelper.Initialize();

            positionManager.RegisterForm(this);

            //setup the Actions we want to wire of the VM to listen to.
            Closing += (s, e) =>
            {
                ViewModelLocator.Cleanup();
            };

            ((IMainWindowViewModel)DataContext).RequestClose += Close;

            m_messenger = messenger;

            //Register message listener(s)
            m_messenger.Register<NotificationMessage>(this, (msg =>
            {
                // Only the file request notification is handled; any other notification text is
                // ignored.
                if (msg.Notification == NotificationMessages.REQUEST_FIRMWARE_FILENAME)
                {
                    var dlg = new OpenFileDialog()
                    {
                        AddExtension = true,
                        DefaultExt = "hex",
                        Filter = "Firmware file (*.hex)|*.hex",
                        InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                    };

                    // Modal on this window, so the dialog blocks the UI until the user picks a
                    // file or cancels.
                    var res = dlg.ShowDialog(this);

                    // A null result, as well as false, counts as cancel and sends nothing.
                    if (res.GetValueOrDefault())
                    {
                        // The chosen path goes back to the view model by message instead of a
                        // direct property set.
                        m_messenger.Send(new OpenFileMessage(dlg.FileName));
                    }
                }
            }
            ));
        }


        #endregion Construction

        #region Event Handlers

        /// <summary>
        /// Port names are refreshed each time the list opens, so devices plugged in after startup
        /// show up.
        /// </summary>
        private void ComboBox_DropDownOpened(object sender, EventArgs e)
        {
            ((IMainWindowViewModel)DataContext).UpdateCommPort();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Unregistering stops the messenger from calling into this window after it closes.
            m_messenger.Unregister<NotificationMessage>(this);
            ((IMainWindowViewModel)DataContext).Cleanup();
        }
        #endregion Event Handlers
    }
}
