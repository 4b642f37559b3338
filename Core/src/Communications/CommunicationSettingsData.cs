/*
 * Holds one set of serial-port and TCP connection values in memory and copies such values between
 * any two ICommunicationsSettings objects. Its Load, LoadDefaults and Save members throw on every
 * call, so instances only carry values and cannot persist them.
 */
namespace Core.Communications
{
    using System;
    using System.IO.Ports;

    using EVTADOR.Settings;

    public class CommunicationSettingsData : ICommunicationsSettings
    {
        public CommunicationMethods CommMethod { get; set; }

        public int BaudRate { get; set; }

        public int DataBits { get; set; }

        public Parity Parity { get; set; }

        public StopBits StopBits { get; set; }

        public string CommPort { get; set; }

        public string IpAddress { get; set; }

        public int TcpPort { get; set; }

        /// <summary>
        /// Copies all eight connection values from source onto destination and returns destination
        /// itself, so a caller can use the result as the same object it passed in. Source is left
        /// unchanged and no value is checked. A null argument fails with NullReferenceException at
        /// the first property access.
        /// </summary>
        public static ICommunicationsSettings Update(ICommunicationsSettings source, ICommunicationsSettings destination)
        {
            destination.BaudRate = source.BaudRate;
            destination.CommMethod = source.CommMethod;
            destination.CommPort = source.CommPort;
            destination.DataBits = source.DataBits;
            destination.IpAddress = source.IpAddress;
            destination.Parity = source.Parity;
            destination.StopBits = source.StopBits;
            destination.TcpPort = source.TcpPort;

            return destination;
        }

        #region ISettingsBase implementation

        /// <summary>
        /// No setter and no constructor assign this, so it always reads false.
        /// </summary>
        public bool IsValid { get; }

        /// <summary>
        /// Throws NotSupportedException on every call, so any code that calls Load through the
        /// interface fails when given this type.
        /// </summary>
        public bool Load()
        {
            throw new NotSupportedException();
        }

        public void LoadDefaults()
        {
            throw new NotSupportedException();
        }

        public bool Save()
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
