/*
 * Rebroadcasts the device text of each valid snapshot to the clients of a server on a repeating
 * schedule. Each run takes the next snapshot from a capacity-one observer, drops it if it is
 * invalid, and otherwise sends its CommandResponse followed by CRLF. Start and Stop drive the
 * repeater and the server together, and Dispose releases the observer, the repeater and the
 * server.
 */
using System.Net.Sockets;
using Core.Common;
using Core.Model;
using EVTADOR.Logging;
using Common.IO;

namespace Core.Services.Indicator
{
    public class StreamFrameServer : IStreamFrameServer
    {
        private const string NEW_LINE = "\r\n";
        private const int SNAPSHOT_OBSERVER_CAPACITY = 1;
        private readonly IActionRepeater m_processStreamFrameDataAction;
        private readonly IObserver<ClsmSnapshot> m_snapshotObserver;
        private readonly ILog m_logger;
        private readonly IServer m_server;

        public StreamFrameServer(ILog logger, IActionRepeater actionRepeater, IObserver<ClsmSnapshot> snapshotObserver,
            IServer server)
        {
            m_processStreamFrameDataAction = InitializeActionRepeater(actionRepeater);
            m_snapshotObserver = InitializeSnapshotObserver(snapshotObserver);
            m_logger = logger;
            m_server = server;
        }

        public void Dispose()
        {
            // m_server must also implement IDisposable, or the cast below throws
            // InvalidCastException.
            m_snapshotObserver.Dispose();
            m_processStreamFrameDataAction.Dispose();
            ((System.IDisposable)m_server).Dispose();
        }

        public void Start()
        {
            m_processStreamFrameDataAction.Start();
            m_server.Start();
        }

        public void Stop()
        {
            m_processStreamFrameDataAction.Stop();
            m_server.Close();
        }

        /// <summary>
        /// Socket errors from broadcasting are dropped without logging, and every other exception
        /// is logged; neither kind leaves this method.
        /// </summary>
        public void ProcessSnapshot()
        {
            try
            {
                TryProcessSnapshot();
            }
            catch (SocketException)
            {
                //ignore, client not listening
            }
            catch (System.Exception exception)
            {
                m_logger.Error(exception);
            }
        }

        /// <summary>
        /// Example: "ABC" becomes "ABC\r\n", which gives clients one line per frame.
        /// </summary>
        private static string FormatDeviceResponse(string deviceResponse)
        {
            return deviceResponse + NEW_LINE;
        }

        private IActionRepeater InitializeActionRepeater(IActionRepeater actionRepeater)
        {
            // Each repeat runs ProcessSnapshot with a schedule value of 60.
            actionRepeater.Initialize(ProcessSnapshot, 60d);
            return actionRepeater;
        }

        private static IObserver<ClsmSnapshot> InitializeSnapshotObserver(IObserver<ClsmSnapshot> observer)
        {
            observer.Initialize(SNAPSHOT_OBSERVER_CAPACITY);
            return observer;
        }

        private void TryProcessSnapshot()
        {
            var nextSnapshot = m_snapshotObserver.TakeNext();

            if (!nextSnapshot.IsValid) return;
            var data = FormatDeviceResponse(nextSnapshot.CommandResponse);
            m_server.Broadcast(data);
        }
    }
}
