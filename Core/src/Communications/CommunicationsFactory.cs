/*
 * Builds a link to the indicator over either a serial port or TCP, choosing the kind from the
 * injected settings on each request. The settings are reloaded before every choice, so values
 * saved since the last call apply to the next link. The log stream is passed to whichever link is
 * created.
 */
namespace Core.Communications
{
    using System;
    using System.IO;

    using log4net;
    using EVTADOR.Settings;

    public class CommunicationsFactory : ICommunicationsFactory
    {
        private readonly ICommunicationsSettings m_settings;

        /// <summary>
        /// The logger is checked for null but not kept. Only the settings object is stored.
        /// </summary>
        public CommunicationsFactory(ILog logger, ICommunicationsSettings settings)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger), "logger is null.");
            }

            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings), "settings is null.");
            }

            m_settings = settings;
        }

        /// <summary>
        /// Returns null when CommMethod is neither Serial nor TCPIP, so callers must check the
        /// result. The bool from Load is ignored, so a failed load still builds a link from
        /// whatever values the settings object then holds.
        /// </summary>
        public IIndicatorCommunications GetCommunications(StreamWriter commLogStream)
        {
            // Load the latest settings
            m_settings.Load();
            switch (m_settings.CommMethod)
            {
                case CommunicationMethods.Serial:
                    return new IndicatorCommunications232(m_settings.CommPort, m_settings.BaudRate, m_settings.Parity, m_settings.DataBits, m_settings.StopBits, commLogStream);
                case CommunicationMethods.TCPIP:
                    return new IndicatorCommunicationsTCP(m_settings.IpAddress, m_settings.TcpPort, commLogStream);
                default:
                    return null;
            }
        }
    }
}
