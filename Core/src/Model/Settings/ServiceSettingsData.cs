/*
 * Holds per-mode service settings, each with printer communication settings for either a serial or
 * an Ethernet link. Constructors create every nested object, so a new instance has no null
 * members. Communication defaults to serial at 9600 baud, 8 data bits, no parity, one stop bit and
 * an empty port name, and Ethernet defaults to TCP port 10001.
 */
using Core.Enums;
using Core.Communications;
using System.Collections.Generic;

namespace Core.Model.Settings
{
    public class ServiceSettingsData
    {
        public ServiceSettingsData()
        {
            UserModes = new List<ServiceUserModeSettings>();
            CurrentUserModeId = "";
        }

        public string CurrentUserModeId { get; set; }

        public List<ServiceUserModeSettings> UserModes { get; set; }
    }

    public class ServiceUserModeSettings
    {
        public ServiceUserModeSettings()
        {
            Id = "";
            PrinterCommunicationSettings = new CommunicationSettings();
        }
        public string Id { get; set; }
        public CommunicationSettings PrinterCommunicationSettings { get; set; }
    }

    public class CommunicationSettings
    {
        /// <summary>
        /// Both transport settings objects are created whatever method is chosen, and an object
        /// initializer that sets only one of them keeps the other's default.
        /// </summary>
        public CommunicationSettings()
        {
            CommunicationMethod = CommunicationMethods.Serial;
            SerialPortSettings = new SerialPortSettings();
            EthernetSettings = new EthernetSettings();
        }
        public CommunicationMethods CommunicationMethod { get; set; }
        public EthernetSettings EthernetSettings { get; set; }
        public SerialPortSettings SerialPortSettings { get; set; }
    }

    public class SerialPortSettings
    {
        public SerialPortSettings()
        {
            //Override with Default
            CommPort = "";
            BaudRate = 9600;
            DataBits = 8;
            Parity = System.IO.Ports.Parity.None;
            StopBits = System.IO.Ports.StopBits.One;
        }
        public int BaudRate { get; set; }
        public string CommPort { get; set; }
        public int DataBits { get; set; }
        public System.IO.Ports.Parity Parity { get; set; }
        public System.IO.Ports.StopBits StopBits { get; set; }
    }

    public class EthernetSettings
    {
        public EthernetSettings()
        {
            //Defaults
            IpAddress = "127.0.0.1";
            TcpPort = 10001;
        }
        public string IpAddress { get; set; }
        public int TcpPort { get; set; }
    }
}
