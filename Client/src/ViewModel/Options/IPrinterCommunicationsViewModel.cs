using System.Collections.ObjectModel;
using System.IO.Ports;
using Core.Communications;
using Core.Model.Settings;
using Core.Windows.Wpf.ViewModels;
using GalaSoft.MvvmLight.CommandWpf;

namespace Client.ViewModel.Options
{
    /// <summary>
    /// Interface that provides all of the data and methods required to interact with the communications options settings
    /// between TCP and COM.
    /// </summary>
    public interface IPrinterCommunicationsViewModel : IViewModel
    {
        /// <summary>
        /// Gets the list of communication method options.
        /// </summary>
        ObservableCollection<CommunicationMethods> ComMethods { get; }

        /// <summary>
        /// Gets the list of available Baud Rate settings.
        /// </summary>
        ObservableCollection<int> BaudRate { get; }

        /// <summary>
        /// Gets the list of available Data Bit settings.
        /// </summary>
        ObservableCollection<int> DataBits { get; }

        /// <summary>
        /// Gets/Sets the IP address for server.
        /// </summary>
        string IpAddress { get; set; }

        /// <summary>
        /// Gets whether or not the RS232 communications method has been selected.
        /// </summary>
        bool IsRs232MethodSelected { get; }

        /// <summary>
        /// Gets whether or not the TCP communications method has been selected.
        /// </summary>
        bool IsTcpMethodSelected { get; }

        /// <summary>
        /// Gets the list of Parity settings.
        /// </summary>
        ObservableCollection<Parity> Parity { get; }

        /// <summary>
        /// Gets/Sets the selected items Baud Rate.
        /// </summary>
        int SelectedBaudRate { get; set; }

        /// <summary>
        /// Gets/Sets the selected communications method.
        /// </summary>
        CommunicationMethods SelectedComMethod { get; set; }

        /// <summary>
        /// Gets/Sets the selected COM port.
        /// </summary>
        string SelectedComPort { get; set; }

        /// <summary>
        /// Gets/Sets the selected items Data size.
        /// </summary>
        int SelectedDataBits { get; set; }

        /// <summary>
        /// Gets/Sets the selected items Parity setting.
        /// </summary>
        Parity SelectedParity { get; set; }

        /// <summary>
        /// Gets/Sets the selected items Stop Bit setting.
        /// </summary>
        StopBits SelectedStopBits { get; set; }

        /// <summary>
        /// Gets a list of available serial COM ports to use.
        /// </summary>
        ObservableCollection<string> SerialComPort { get; }

        /// <summary>
        /// Gets the service user display settings.
        /// </summary>
        ServiceUserModeSettings ServiceUserModeSettings { get; }

        /// <summary>
        /// Gets the list of available StopBits settings.
        /// </summary>
        ObservableCollection<StopBits> StopBits { get; }

        /// <summary>
        /// Gets/Sets the TCP port for the server.
        /// </summary>
        int TcpPort { get; set; }

        /// <summary>
        /// Updates the communication method between the server and client to the newly selected option.
        /// </summary>
        RelayCommand UpdateServerCommand { get; }
    }
}
