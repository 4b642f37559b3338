using System.IO.Ports;
using EVTADOR.Data.Entities.Base;
using EVTADOR.Settings;

namespace Core.Communications
{
    /// <summary>
    /// Only the fields that match CommMethod apply.
    /// </summary>
    public interface ICommunicationsSettings : ISettingsBase, IIsValid
    {
        /// <summary>
        /// Serial or Tcp/IP.
        /// </summary>
        CommunicationMethods CommMethod { get; set; }

        /// <summary>
        /// Data is received and sent at the specified baud rate.
        /// </summary>
        int BaudRate { get; set; }

        /// <summary>
        /// Each data bit represents one bit.
        /// </summary>
        int DataBits { get; set; }

        /// <summary>
        /// Bits representing a checksum data inserted after all data have
        /// been sent or received. Makes sure the sent or received data matches.
        /// </summary>
        Parity Parity { get; set; }

        /// <summary>
        /// Signals end of transmission.
        /// </summary>
        StopBits StopBits { get; set; }

        /// <summary>
        /// Communication port name as defined in system configuration, e.g. "COM1."
        /// </summary>
        string CommPort { get; set; }

        /// <summary>
        /// Typically an ipv4 string, e.g. "192.168.0.100".
        /// </summary>
        string IpAddress { get; set; }

        /// <summary>
        /// Tcp port for remote connection.
        /// </summary>
        int TcpPort { get; set; }
    }
}
