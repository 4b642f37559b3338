/*
 * Contract the main window binds to: port and baud lists with their selections, the firmware
 * filename, status text, busy flag, and the browse, program and close commands.
 */
using System;

using GalaSoft.MvvmLight.CommandWpf;

using Core.Windows.Wpf.ViewModels;
using System.Collections.ObjectModel;

namespace iQube2FirmwareUpdate.ViewModel
{
    /// <summary>
    /// Public Interface definition for MainWindowViewModel
    /// </summary>
    public interface IMainWindowViewModel : IViewModel
    {
        #region Methods

        /// <summary>
        /// Refreshes CommPortList from the system's serial ports; the window calls it each time the
        /// port drop-down opens.
        /// </summary>
        void UpdateCommPort();

        #endregion Methods

        #region Properties

        ObservableCollection<string> CommPortList { get; }
        string CommPort { get; set; }

        ObservableCollection<int> BaudRateList { get; }

        int BaudRate { get; set; }

        bool IsProgramming { get; }

        RelayCommand BrowseCommand { get; }

        string Status { get; }

        string Filename { get; set; }

        RelayCommand ProgramCommand { get; }

        RelayCommand CloseCommand { get; }

        string Version { get; }

        #endregion Properties
    }
}
