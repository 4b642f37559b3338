/*
 * Registers a WPF window so its position can be managed.
 */
namespace Core.Windows.Wpf.Services {

    using System.Windows;

    public interface IWindowPositionManager {

        void RegisterForm(Window window);
    }
}
