/*
 * Shows WPF message boxes, either returning the user's choice or as a plain message with a
 * caption.
 */
namespace Core.Windows.Wpf.Services {

    using System.Windows;

    public interface IMessageBoxService {

        MessageBoxResult Show(string message, string caption, MessageBoxButton button, MessageBoxImage image);

        void Show(string message, string caption);
    }
}
