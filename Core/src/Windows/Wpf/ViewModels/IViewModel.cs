/*
 * Base contract for view models: change notification, validation errors, disposal and cleanup,
 * plus a display name and an event that requests closing.
 */
namespace Core.Windows.Wpf.ViewModels {

    using System;
    using System.ComponentModel;

    public interface IViewModel :

        // NOTIFY
        INotifyPropertyChanged,

        IDisposable,
        IDataErrorInfo,
        // CLEANUP
        ICleanup {

        event Action RequestClose;

        string DisplayName { get; }
    }
}
