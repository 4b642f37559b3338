/*
 * The window surface a dialog service works with: data context, dialog result, a close event, and
 * modal or modeless show.
 */
namespace Core.Windows.Wpf.Services {

    using System;

    public interface IModalWindow {

        object DataContext { get; set; }

        bool? DialogResult { get; set; }

        event EventHandler Closed;

        void Close();

        void Show();

        bool? ShowDialog();
    }
}
