/*
 * Wraps the static WPF MessageBox behind IMessageBoxService, so callers hold an instance instead
 * of calling MessageBox directly.
 */
using System.Windows;

namespace Core.Windows.Wpf.Services
{
    public class MessageBoxService : IMessageBoxService
    {
        public MessageBoxResult Show(string message, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return MessageBox.Show(message, caption, button, image);
        }

        public void Show(string message, string caption)
        {
            // Shows an OK-only box and drops the result.
            MessageBox.Show(message, caption, MessageBoxButton.OK);
        }
    }
}
