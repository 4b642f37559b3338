/*
 * Sends text commands to an indicator over an IPv4 TCP socket and reads back its replies. Each
 * public send method first checks IsOpen, then wraps the socket in a NetworkStream that does not
 * own it and builds a receive processor: a wait-delay one for unterminated data, or a
 * response-timeout one with terminators. WriteCommandToDevice then runs on a Task while the caller
 * blocks on Result. It logs the command, sends it through SendData, pauses, receives and strips
 * the echo. A socket is created by each constructor but only connected by Open, and Close nulls
 * it, so Open must run before any send.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace EVTADOR.Communications
{
    /// <summary>
    /// TCP based implementation of IIndicatorCommuncation.
    /// </summary>
    public class IndicatorCommunicationsTCP : IndicatorCommunications, IIndicatorCommunications, IDisposable
    {
        /// <summary>
        /// Builds the socket but does not connect it; Open makes the connection.
        /// </summary>
        public IndicatorCommunicationsTCP(IPEndPoint remoteEndpoint, StreamWriter commLogStream) :
            base(commLogStream)
        {
            // Debug.Assert only fires in debug builds, so the explicit check below is what rejects
            // null in every build.
            Debug.Assert(remoteEndpoint != null, "remoteEndpoint can not be null");

            if (remoteEndpoint == null)
            {
                throw new ArgumentNullException("remoteEndpoint can not be null");
            }

            _remoteEndpoint = remoteEndpoint;

            InitializeSocket();
        }

        public IndicatorCommunicationsTCP(IPAddress ipAddress, int port, StreamWriter commLogStream) :
            base(commLogStream)
        {
            Debug.Assert(ipAddress != null, "ipAddress can not be null");

            if (ipAddress == null)
            {
                throw new ArgumentNullException("ipAddress can not be null");
            }

            Debug.Assert(port > 0, "port can not be less than IPEndPoint.MinPort");
            Debug.Assert(port < 65535, "port can not be more than IPEndPoint.MinMaxPortPort");

            // Ports 0 through 65535 pass this check; a value such as -1 or 70000 throws.
            if ((port < 0) || (port > 65535))
            {
                throw new ArgumentOutOfRangeException("port is out of range.");
            }

            _remoteEndpoint = new IPEndPoint(ipAddress, port);
            InitializeSocket();
        }

        public IndicatorCommunicationsTCP(string ipAddress, int port, StreamWriter commLogStream) :
            base(commLogStream)
        {
            Debug.Assert(ipAddress != null, "ipAddress can not be null");

            if (ipAddress == null)
            {
                throw new ArgumentNullException("ipAddress can not be null");
            }

            Debug.Assert(ipAddress != string.Empty, "ipAddress can not be an empty string");

            if (ipAddress == string.Empty)
            {
                throw new ArgumentOutOfRangeException("ipAddress can not be an empty string");
            }

            Debug.Assert(port > 0, "port can not be less than IPEndPoint.MinPort");
            Debug.Assert(port < 65535, "port can not be more than IPEndPoint.MinMaxPortPort");

            if (port < 0 || port > 65535)
            {
                throw new ArgumentOutOfRangeException("port is out of range.");
            }

            // IPAddress.Parse throws a FormatException for text that is not an address, so a bad
            // string fails here before any socket is made.
            _remoteEndpoint = new IPEndPoint(IPAddress.Parse(ipAddress), port);
            InitializeSocket();
        }

        /// <summary>
        /// Reading this property does a full exchange: it sends the prepared KNIX command with
        /// SendImmediateCommand's defaults, so it can retry and wait several times before
        /// answering. It is true only when the device replies OK.
        /// </summary>
        public override bool IsInSetupMode
        {
            get
            {
                if (IsOpen)
                {
                    return SendImmediateCommand(PrepareOutgoingCommand("KNIX"));
                }
                else
                {
                    return false;
                }
            }
        }

        public override bool IsOpen
        {
            get
            {
                if (_socket == null)
                {
                    return false;
                }

                // Probes the connection with a zero-byte, non-blocking send, and the finally block
                // restores the caller's blocking mode.
                bool oldState = _socket.Blocking;

                try
                {
                    byte[] tmp = new byte[1];

                    _socket.Blocking = false;
                    _socket.Send(tmp, 0, SocketFlags.None);

                    return true;
                }
                catch (SocketException e)
                {
                    // Error code 10035 is still counted as connected. Any other socket error, such
                    // as sending on a socket that was never connected, reports the connection as
                    // closed.
                    if (e.NativeErrorCode.Equals(10035))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception)
                {
                    // Any other failure during the probe also reports the connection as closed
                    // rather than throwing.
                    return false;
                }
                finally
                {
                    _socket.Blocking = oldState;
                }
            }
        }

        /// <summary>
        /// Waits up to one second for a single character. The character read is taken from the
        /// stream and not kept.
        /// </summary>
        public bool IsStreaming
        {
            get
            {
                if (IsOpen)
                {
                    int bytesRead = -1;
                    TimeSpan waitDelay = TimeSpan.FromMilliseconds(1000);

                    _socket.ReceiveTimeout = (int)waitDelay.TotalMilliseconds;

                    // The false argument leaves the socket open when this stream is disposed.
                    using (NetworkStream ns = new NetworkStream(_socket, false))
                    {
                        StreamReader testStreamReader = new StreamReader(ns);

                        Thread.Sleep(50);

                        try
                        {
                            bytesRead = testStreamReader.Read();
                        }
                        catch (System.IO.IOException)
                        {
                            // the read will timeout (waitDelay) because no data has arrived
                        }
                        finally
                        {
                            // Restores a receive timeout of 0, which means no timeout, so later
                            // reads are not cut short by this probe.
                            _socket.ReceiveTimeout = 0;
                        }

                        // bytesRead stays -1 when the read times out or the stream has ended.
                        return bytesRead != -1;
                    }
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Any existing socket is shut down where possible and then closed.
        /// </summary>
        public void Close()
        {
            // The null check makes repeated calls harmless, and setting the field to null makes
            // IsOpen false so Open will build a fresh socket.
            if (_socket != null)
            {
                try
                {
                    _socket.Shutdown(SocketShutdown.Both);
                }
                catch (SocketException)
                {
                    // The connection is already gone or was never made; closing still follows.
                }
                _socket.Close();
                _socket = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Uses a 400 ms wait delay, no character delay, and removes the echo.
        /// </summary>
        public string GetNonTerminatedData(string command)
        {
            TimeSpan waitDelay = TimeSpan.FromMilliseconds(400);

            return GetNonTerminatedData(command, 0, true, waitDelay);
        }

        public string GetNonTerminatedData(string command, int characterDelay, bool removeEcho, TimeSpan waitDelay)
        {
            if (!IsOpen)
            {
                throw new InvalidOperationException("Can not send while the connection is closed.");
            }

            string data = "";

            // A new non-owning stream is made for each call, so the socket outlives it.
            using (NetworkStream ns = new NetworkStream(_socket, false))
            {
                WaitDelayTCPReceiveProcessor receiveProcessor = new WaitDelayTCPReceiveProcessor(waitDelay, ns, Encoding);

                // The handler forwards progress events from this call's processor only; the
                // processor is local and dropped when the call ends.
                receiveProcessor.Receiving += (object sender, ReceivingEventArgs e) =>
                {
                    OnReceiving(e);
                };

                Task<string> receivePhase = new Task<string>(() =>
                {
                    return WriteCommandToDevice(command, characterDelay, removeEcho, receiveProcessor);
                });

                receivePhase.Start();

                // Result blocks the caller until the task finishes, so the call is synchronous; an
                // exception thrown inside the task comes out of Result wrapped in an
                // AggregateException.
                data = receivePhase.Result;

                return data;
            }
        }

        /// <summary>
        /// Uses a 10 second timeout and no character delay, with "\r\n" listed before "\r".
        /// </summary>
        public string GetTerminatedData(string command)
        {
            TimeSpan responseTimeout = TimeSpan.FromMilliseconds(10000);
            List<string> terminators = new List<string>();
            terminators.Add("\r\n"); // Needed for OVER commands
            terminators.Add("\r");

            return GetTerminatedData(command, 0, responseTimeout, terminators);
        }

        public string GetTerminatedData(string command, int characterDelay, TimeSpan responseTimeout, List<string> terminators)
        {
            if (!IsOpen)
            {
                throw new InvalidOperationException("Can not send while the connection is closed.");
            }

            StringBuilder dataReceivedStringBuilder = new StringBuilder(255);

            using (NetworkStream ns = new NetworkStream(_socket, false))
            {
                ResponseTimeoutTCPReceiveProcessor receiveProcessor = new ResponseTimeoutTCPReceiveProcessor(responseTimeout, terminators, ns, Encoding);

                receiveProcessor.Receiving += (object sender, ReceivingEventArgs e) =>
                {
                    OnReceiving(e);
                };

                string receivedData = "";

                Task<string> receivePhase = new Task<string>(() =>
                {
                    return WriteCommandToDevice(command, characterDelay, true, receiveProcessor);
                });

                receivePhase.Start();

                receivedData = receivePhase.Result;

                return receivedData;
            }
        }

        /// <summary>
        /// Close disposed the old socket, so a new one is created before connecting; Connect blocks
        /// until the connection is made or throws.
        /// </summary>
        public void Open()
        {
            if (!IsOpen)
            {
                InitializeSocket();

                _socket.Connect(_remoteEndpoint);
            }
        }

        /// <summary>
        /// Uses a 10 second timeout, no character delay and up to 5 retries.
        /// </summary>
        public bool SendImmediateCommand(string command)
        {
            TimeSpan responseTimeout = TimeSpan.FromMilliseconds(10000);

            return SendImmediateCommand(command, 0, responseTimeout, 5);
        }

        public bool SendImmediateCommand(string command, int characterDelay, TimeSpan responseTimeout, int maxRetryCount)
        {
            if (!IsOpen)
            {
                throw new InvalidOperationException("Can not send while the connection is closed.");
            }

            int retryCount = 0;

            StringBuilder dataReceivedStringBuilder = new StringBuilder(255);
            string receivedData = "";

            List<string> terminators = new List<string>();
            terminators.Add("\r\n"); // Needed for OVER commands
            terminators.Add("\r");

            // One processor and stream serve every retry of this command.
            using (NetworkStream ns = new NetworkStream(_socket, false))
            {
                ResponseTimeoutTCPReceiveProcessor receiveProcessor = new ResponseTimeoutTCPReceiveProcessor(responseTimeout, terminators, ns, Encoding);

                receiveProcessor.Receiving += (object sender, ReceivingEventArgs e) =>
                {
                    OnReceiving(e);
                };

                // Each pass sends the command again. With maxRetryCount 5, each reply that is
                // neither OK nor an error adds 1 to retryCount, and the sixth such reply makes it
                // 6, which is greater than 5. So at most 6 sends happen before false is returned.
                while (true)
                {

                    Task<string> receivePhase = new Task<string>(() =>
                        {
                            return WriteCommandToDevice(command, characterDelay, true, receiveProcessor);
                        });

                    receivePhase.Start();

                    receivedData = receivePhase.Result;

                    // Success is checked before the error replies, and "OK\r" also matches inside
                    // "OK\r\n".
                    if (receivedData.Contains("OK\r"))
                    {
                        return true;
                    }
                    else if (receivedData.Contains("??\r") || receivedData.Contains("? Unknown Command\r") || receivedData.Contains("? Bad Parameter\r"))
                    {
                        return false;
                    }
                    else
                    {
                        retryCount++;
                    }

                    if (retryCount > maxRetryCount)
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// The _disposed flag makes a second call do nothing. The finalizer passes false, so in
        /// that case the socket is not touched from the finalizer thread.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                Close();
                GC.SuppressFinalize(this);
            }
            _disposed = true;
        }

        /// <summary>
        /// characterDelay plays no part here; the whole string is encoded with the base class
        /// Encoding and written at once.
        /// </summary>
        protected override string SendDataImpl(string data, int characterDelay)
        {
            try
            {
                // An empty string sends nothing but is still returned as sent.
                if (data != string.Empty)
                {
                    var dataBytes = Encoding.GetBytes(data);
                    using (NetworkStream ns = new NetworkStream(_socket, false))
                    {
                        ns.Write(dataBytes, 0, dataBytes.Length);
                        ns.Flush();
                    }
                }

                return data;
            }
            catch (Exception e)
            {
                throw new CommunicationsException("There was a problem sending data to the remote device.", e);
            }
        }

        protected override string WriteCommandToDevice(string command, int characterDelay, bool removeEcho, ReceiveProcessor receiveProcessor)
        {
            Console.WriteLine("tId:" + Thread.CurrentThread.ManagedThreadId);
            StringBuilder dataReceivedStringBuilder = new StringBuilder(255);

            string dataToSend = command;

            WriteCommLog(dataToSend, true);

            SendData(dataToSend, characterDelay);

            // A 50 ms pause comes between sending and the first receive.
            Thread.Sleep(50); // Allow time for port to up

            string receivedData = "";
            bool removeEchoButNoData = false;

            while (true)
            {
                receiveProcessor.Receive(dataReceivedStringBuilder, dataToSend);

                string receivedDataString = dataReceivedStringBuilder.ToString();

                WriteCommLog(receivedDataString, false);

                // When the echo is kept, the first receive result is returned as it is, with no
                // further passes.
                if (removeEcho)
                {
                    string newDta = StripEcho(command, receivedDataString);

                    // This flag records that the reply consisted only of the echo, and once set it
                    // stays true for later passes.
                    if (newDta.Length == 0 && receivedDataString.Length > 0)
                    {
                        removeEchoButNoData = true;
                    }

                    receivedData = newDta;
                }
                else
                {
                    receivedData = receivedDataString;
                    break;
                }

                // Only a successful reply that was just the echo leads to another receive.
                if (receivedData.Length == 0 && removeEchoButNoData && receiveProcessor.ReceiveProcessStatus == ReceiveProcessStatus.Success)
                {
                    continue;
                }
                else break;
            }

            return receivedData;
        }

        private void InitializeSocket()
        {
            // An InterNetwork stream socket, so only IPv4 endpoints can be connected.
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
        }

        private bool _disposed = false;
        /// <summary>
        /// The endpoint is fixed at construction and reused by every Open.
        /// </summary>
        private readonly IPEndPoint _remoteEndpoint;
        private Socket _socket;

        /// <summary>
        /// Runs only if Dispose was never called, since Dispose(true) suppresses finalization.
        /// </summary>
        ~IndicatorCommunicationsTCP()
        {
            Dispose(false);
        }

    }
}
