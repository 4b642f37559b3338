// Stand-in for MahApps.Metro's dialogs (not served on NuGet): the DialogManager members the client
// calls, over plain WPF. Messages are MessageBoxes; a progress dialog is a small owned window with a
// message, a progress bar and, when cancellable, a Cancel button.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative
    }

    public enum MessageDialogResult
    {
        Negative,
        Affirmative
    }

    public class MetroDialogSettings
    {
        public string AffirmativeButtonText { get; set; } = "OK";
        public string NegativeButtonText { get; set; } = "Cancel";
    }

    public static class DialogManager
    {
        /// <summary>Shows a message box over the window; OK (or Yes) answers Affirmative.</summary>
        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            var buttons = style == MessageDialogStyle.Affirmative ? MessageBoxButton.OK : MessageBoxButton.OKCancel;
            MessageBoxResult result = MessageBox.Show(window, message, title, buttons);
            return Task.FromResult(result == MessageBoxResult.OK ? MessageDialogResult.Affirmative : MessageDialogResult.Negative);
        }

        /// <summary>Opens a progress window owned by the given window and hands back its controller.</summary>
        public static Task<ProgressDialogController> ShowProgressAsync(this MetroWindow window, string title, string message,
            bool isCancelable = false, MetroDialogSettings settings = null)
        {
            return Task.FromResult(new ProgressDialogController(window, title, message, isCancelable));
        }
    }

    /// <summary>Drives one progress window; every member may be called from any thread.</summary>
    public class ProgressDialogController
    {
        private readonly Window m_window;
        private readonly TextBlock m_message = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(8) };
        private readonly ProgressBar m_progress = new ProgressBar { Height = 16, Margin = new Thickness(8), Maximum = 1 };

        public ProgressDialogController(Window owner, string title, string message, bool isCancelable)
        {
            m_message.Text = message;
            var panel = new StackPanel();
            panel.Children.Add(m_message);
            panel.Children.Add(m_progress);
            if (isCancelable)
            {
                var cancel = new Button { Content = "Cancel", Margin = new Thickness(8), HorizontalAlignment = HorizontalAlignment.Right };
                cancel.Click += (sender, args) => IsCanceled = true;
                panel.Children.Add(cancel);
            }

            m_window = new Window { Title = title, Content = panel, Owner = owner, Width = 400, SizeToContent = SizeToContent.Height,
                                    WindowStartupLocation = WindowStartupLocation.CenterOwner, ResizeMode = ResizeMode.NoResize };
            m_window.Show();
        }

        public bool IsCanceled { get; private set; }

        public void SetIndeterminate() => m_window.Dispatcher.Invoke(() => m_progress.IsIndeterminate = true);

        /// <summary>Progress from 0 to 1.</summary>
        public void SetProgress(double value) => m_window.Dispatcher.Invoke(() =>
        {
            m_progress.IsIndeterminate = false;
            m_progress.Value = value;
        });

        public void SetMessage(string message) => m_window.Dispatcher.Invoke(() => m_message.Text = message);

        public Task CloseAsync()
        {
            m_window.Dispatcher.Invoke(m_window.Close);
            return Task.CompletedTask;
        }
    }
}
