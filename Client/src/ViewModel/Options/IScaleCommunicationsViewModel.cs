using System.Collections.ObjectModel;
using System.IO.Ports;
using Core.Windows.Wpf.ViewModels;
using GalaSoft.MvvmLight.CommandWpf;

namespace Client.ViewModel.Options
{
    /// <summary>
    /// Provides bindable data and methods to handle Scale communications settings.
    /// </summary>
    public interface IScaleCommunicationsViewModel : IViewModel
    {
        /// <summary>
        /// Gets the list of available serial communication baud rates.
        /// </summary>
        ObservableCollection<int> BaudRate { get; }

        /// <summary>
        /// Command that will connect the client to a server.
        /// </summary>
        RelayCommand ConnectCommand { get; }

        /// <summary>
        /// Gets the list of available serial message data bits.
        /// </summary>
        ObservableCollection<int> DataBits { get; }

        /// <summary>
        /// Gets the list of available serial message parity settings.
        /// </summary>
        ObservableCollection<Parity> Parity { get; }

        /// <summary>
        /// Gets/Sets the currently selected baud rate.
        /// </summary>
        int SelectedBaudRate { get; set; }

        /// <summary>
        /// Gets/Sets the currently selected COM port.
        /// </summary>
        string SelectedComPort { get; set; }

        /// <summary>
        /// Gets/Sets the currently selected serial message data bits.
        /// </summary>
        int SelectedDataBits { get; set; }

        /// <summary>
        /// Gets/Sets the currently selected serial message parity.
        /// </summary>
        Parity SelectedParity { get; set; }

        /// <summary>
        /// Gets/Sets the currently selected serial message stop bits.
        /// </summary>
        StopBits SelectedStopBits { get; set; }

        /// <summary>
        /// Gets the list of available serial COM ports.
        /// </summary>
        ObservableCollection<string> SerialComPort { get; }

        /// <summary>
        /// Gets the list of available serial stop bits.
        /// </summary>
        ObservableCollection<StopBits> StopBits { get; }
    }
}
