/*
 * Answers configuration open-file and save-file requests that arrive over the TinyMessenger hub.
 * It shows a standard Win32 dialog and publishes the chosen path back on the same hub. The hub is
 * fetched from the service locator on the first Loaded event, not in the constructor, and the
 * subscriptions are made right after, so no request is handled before the control has loaded. Each
 * dialog starts in the user's Personal folder and uses the request's extension and filter. A
 * response is published only when the user confirms; the save response also passes the request's
 * Command into the response.
 */
using Client.Model.Messages;
using CommonServiceLocator;
using Microsoft.Win32;
using System;
using System.Windows;
using TinyMessenger;

namespace Client.View.Configuration
{
    /// <summary>
    /// Interaction logic for SaveAndRestoreControl.xaml
    /// </summary>
    public partial class SaveAndRestoreControl
    {
        /// <summary>
        /// Null until the first Loaded event; a non-null value is what marks the subscriptions as
        /// already made.
        /// </summary>
        private ITinyMessengerHub m_messengerHub;

        /// <summary>
        /// This constructor initializes the component and hooks into the loaded handler
        /// </summary>
        public SaveAndRestoreControl()
        {
            InitializeComponent();

            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // WPF can raise Loaded again, for example when the control is removed and re-added to
            // the visual tree; those later calls return here.
            if (m_messengerHub != null)
            {
                return;
            }

            m_messengerHub = ServiceLocator.Current.GetInstance<ITinyMessengerHub>();

            SubscribeToMessages();
        }

        private void OpenFileDialogHandler(RequestConfigurationOpenFileDialogMessage message)
        {
            var dialog = new OpenFileDialog
            {
                AddExtension = true,
                DefaultExt = message.DefaultExt,
                Filter = message.FileFilter,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
            };

            // ShowDialog returns a nullable bool, and only an explicit true means a file was
            // chosen, so false and null both publish nothing.
            bool? result = dialog.ShowDialog();

            if (result == true)
            {
                var responseMessage = new ResponseConfigurationOpenFileDialogMessage(dialog.FileName);

                m_messengerHub.Publish(responseMessage);
            }
        }

        private void SaveFileDialogHandler(RequestConfigurationSaveFileDialogMessage message)
        {
            var dialog = new SaveFileDialog
            {
                AddExtension = true,
                DefaultExt = message.DefaultExt,
                Filter = message.FileFilter,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
            };

            bool? result = dialog.ShowDialog();

            if (result == true)
            {
                var responseMessage = new ResponseConfigurationSaveFileDialogMessage(dialog.FileName, message.Command);

                m_messengerHub.Publish(responseMessage);
            }
        }

        private void SubscribeToMessages()
        {
            // Subscribing runs only on the first Loaded event, so a control loaded twice still
            // answers each request once.
            m_messengerHub.Subscribe<RequestConfigurationOpenFileDialogMessage>(OpenFileDialogHandler);
            m_messengerHub.Subscribe<RequestConfigurationSaveFileDialogMessage>(SaveFileDialogHandler);
        }
    }
}
