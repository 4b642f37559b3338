/*
 * Keeps TCP and serial-port connection settings, plus the chosen connection method, in an
 * IPersistSettings store under three sections. Each constructor records defaults for one transport
 * and presets CommMethod to it. It then calls Load and Save in that order, so the store ends up
 * holding every key, and any missing or unparsable value is replaced by its default. Load
 * refreshes the store and then reads the TCP values, the serial values and the method. Save writes
 * those three groups and then asks the store to write its backup and checksum.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO.Ports;
using Core.Settings;

namespace Core.Communications
{
    public class CommunicationsSettings : ICommunicationsSettings
    {
        private const string IP_ADDRESS_KEY_NAME = "IpAddress";
        private const string BAUD_RATE_KEY_NAME = "BaudRate";
        private const string COMM_PORT_KEY_NAME = "CommPort";
        private const string DATA_BITS_KEY_NAME = "DataBits";
        private const string PARITY_KEY_NAME = "Parity";
        private const string STOP_BITS_KEY_NAME = "StopBits";
        private const string TCP_PORT_KEY_NAME = "Port";

        private const string SERIAL_SECTION_NAME = "SerialPort";
        private const string TCP_SECTION_NAME = "TcpPort";
        /// <summary>
        /// The method section also uses its own name as its single key, as both
        /// LoadCommunicationMethod and SaveCommunicationMethod show.
        /// </summary>
        private const string COMM_METHOD_SECTION_NAME = "CommunicationsMethod";

        /// <summary>
        /// Only one transport's defaults are assigned by a constructor, so the other transport's
        /// defaults stay at int zero, a null string or the enum's zero value.
        /// </summary>
        private readonly int m_defaultBaudRate;
        private readonly string m_defaultCommPort;
        private readonly int m_defaultDataBits;
        private readonly string m_defaultIpAddress;
        private readonly Parity m_defaultParity;
        private readonly StopBits m_defaultStopBits;
        private readonly int m_defaultTcpPort;
        private readonly IPersistSettings m_persistSettings;

        public CommunicationsSettings(IPersistSettings persistSettings, string ipAddress, int tcpPort)
        {
            m_persistSettings = persistSettings;
            m_defaultIpAddress = ipAddress;
            m_defaultTcpPort = tcpPort;

            // This is set before Load because LoadCommunicationMethod uses the current value as
            // its default and keeps it when the stored text does not parse.
            CommMethod = CommunicationMethods.TCPIP;

            Load();
            // Writing straight back fills in any keys the store lacked, so the next Load finds
            // every value present.
            Save();
        }

        public CommunicationsSettings(IPersistSettings persistSettings, string commPort, int baudRate, int dataBits, Parity parity, StopBits stopBits)  
        {
            m_persistSettings = persistSettings;
            m_defaultCommPort = commPort;
            m_defaultBaudRate = baudRate;
            m_defaultDataBits = dataBits;
            m_defaultParity = parity;
            m_defaultStopBits = stopBits;

            CommMethod = CommunicationMethods.Serial;

            Load();
            Save();
        }

        #region ICommunicationsSettings Members

        public int BaudRate { get; set; }

        public CommunicationMethods CommMethod { get; set; }

        public string CommPort { get; set; }

        public int DataBits { get; set; }

        public string IpAddress { get; set; }

        public Parity Parity { get; set; }

        public StopBits StopBits { get; set; }

        public int TcpPort { get; set; }

        public bool IsValid { get; private set; }

        /// <summary>
        /// Always returns true, because a throw from the store's own Load is caught in
        /// LoadPersistence and bad values fall back to defaults.
        /// </summary>
        public bool Load()
        {
            LoadPersistence();
            LoadSettings();

            return true;
        }

        /// <summary>
        /// Resets the properties in memory only; CommMethod is left as it is, and nothing is
        /// written until Save.
        /// </summary>
        public void LoadDefaults()
        {
            IpAddress = m_defaultIpAddress;
            TcpPort = m_defaultTcpPort;
            CommPort = m_defaultCommPort;
            BaudRate = m_defaultBaudRate;
            DataBits = m_defaultDataBits;
            Parity = m_defaultParity;
            StopBits = m_defaultStopBits;
        }

        /// <summary>
        /// WriteBackupAndChecksum is called only after the TCP, serial and method groups have all
        /// been written; the method always returns true.
        /// </summary>
        public bool Save()
        {
            SaveTcpSettings();
            SaveSerialSettings();
            SaveCommunicationMethod();

            m_persistSettings.WriteBackupAndChecksum();

            return true;
        }

        #endregion

        /// <summary>
        /// This Enum.TryParse overload is case-sensitive, unlike the method lookup: a stored "Even"
        /// gives Parity.Even, while "even" or "x" returns the default.
        /// </summary>
        private static T GetParsedEnum<T>(string valueString, T defaultValue) where T : struct
        {
            T value;
            if (!Enum.TryParse(valueString, out value))
            {
                return defaultValue;
            }

            return value;
        }

        private static int GetParsedInt(string intString, int defaultInt)
        {
            int value;

            // The invariant culture keeps parsing independent of the machine's locale.
            // NumberStyles.Integer allows surrounding spaces and a sign, so " 9600" gives 9600,
            // while "9,600", empty or null returns the default.
            if (!int.TryParse(intString, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out value))
            {
                return defaultInt;
            }

            return value;
        }

        private string GetSerialSetting(string value, string defaultValue)
        {
            return m_persistSettings.GetSetting(SERIAL_SECTION_NAME, value, defaultValue);
        }

        private string GetTcpSetting(string value, string defaultValue)
        {
            return m_persistSettings.GetSetting(TCP_SECTION_NAME, value, defaultValue);
        }

        private void LoadCommunicationMethod()
        {
            string defaultString = CommMethod.ToString();
            CommunicationMethods commMethod;

            // Parsing ignores case, so "tcpip" matches TCPIP, and a failed parse leaves the method
            // the constructor set.
            string setting = m_persistSettings.GetSetting(COMM_METHOD_SECTION_NAME, COMM_METHOD_SECTION_NAME, defaultString);
            if (Enum.TryParse(setting, true, out commMethod))
            {
                CommMethod = commMethod;
            }
        }

        private void LoadPersistence()
        {
            try
            {
                // If the store throws, the error is traced and the defaults are set; LoadSettings
                // still runs afterwards and reads through GetSetting with the same defaults.
                m_persistSettings.Load();
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception);
                LoadDefaults();
            }
        }

        private void LoadSerialSettings()
        {
            // Each read passes the default both to the store, as text, and to the parser, so a
            // missing key and an unparsable value end the same way.
            CommPort = GetSerialSetting(COMM_PORT_KEY_NAME, m_defaultCommPort);

            BaudRate = GetParsedInt(GetSerialSetting(BAUD_RATE_KEY_NAME, m_defaultBaudRate.ToString()), m_defaultBaudRate);
            DataBits = GetParsedInt(GetSerialSetting(DATA_BITS_KEY_NAME, m_defaultDataBits.ToString()), m_defaultDataBits);

            Parity = GetParsedEnum(GetSerialSetting(PARITY_KEY_NAME, m_defaultParity.ToString()), m_defaultParity);
            StopBits = GetParsedEnum(GetSerialSetting(STOP_BITS_KEY_NAME, m_defaultStopBits.ToString()), m_defaultStopBits);
        }

        private void LoadSettings()
        {
            LoadTcpSettings();
            LoadSerialSettings();
            LoadCommunicationMethod();
        }

        private void LoadTcpSettings()
        {
            IpAddress = GetTcpSetting(IP_ADDRESS_KEY_NAME, m_defaultIpAddress);

            string defaultTcpPortString = m_defaultTcpPort.ToString();
            string value = GetTcpSetting(TCP_PORT_KEY_NAME, defaultTcpPortString);

            TcpPort = GetParsedInt(value, m_defaultTcpPort);
        }

        private void SaveCommunicationMethod()
        {
            m_persistSettings.SaveSetting(COMM_METHOD_SECTION_NAME, COMM_METHOD_SECTION_NAME, CommMethod.ToString());
        }

        private void SaveSerialSetting(string keyName, string value)
        {
            m_persistSettings.SaveSetting(SERIAL_SECTION_NAME, keyName, value);
        }

        private void SaveSerialSettings()
        {
            SaveSerialSetting(COMM_PORT_KEY_NAME, CommPort);
            SaveSerialSetting(BAUD_RATE_KEY_NAME, BaudRate.ToString());
            SaveSerialSetting(DATA_BITS_KEY_NAME, DataBits.ToString());
            // Enums are written by name, for example "One" for StopBits.One, which is the form
            // GetParsedEnum reads back.
            SaveSerialSetting(PARITY_KEY_NAME, Parity.ToString());
            SaveSerialSetting(STOP_BITS_KEY_NAME, StopBits.ToString());
        }

        private void SaveTcpSetting(string keyName, string value)
        {
            m_persistSettings.SaveSetting(TCP_SECTION_NAME, keyName, value);
        }

        private void SaveTcpSettings()
        {
            SaveTcpSetting(IP_ADDRESS_KEY_NAME, IpAddress);
            SaveTcpSetting(TCP_PORT_KEY_NAME, TcpPort.ToString());
        }
    }
}
