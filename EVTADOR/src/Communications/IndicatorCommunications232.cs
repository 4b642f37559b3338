using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace EVTADOR.Communications
{
    /// <summary>
    /// RS232 based implementation of IIndicatorCommuncation.
    /// </summary>
    public class IndicatorCommunications232 : IndicatorCommunications, IDisposable, IIndicatorCommunications
    {
        /// <summary>
        /// Defaults to COM1 at 9600 baud, 8 data bits, no parity, one stop bit, and no comm log.
        /// </summary>
        public IndicatorCommunications232() :
            this("COM1", 9600, Parity.None, 8, StopBits.One, null)
        {
            
        }

        /// <summary>
        /// Only stores the settings. Nothing touches the port until Open.
        /// </summary>
        public IndicatorCommunications232(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits, System.IO.StreamWriter commLogStream) :
            base(commLogStream)
        {            
            PortName = portName;
            BaudRate = baudRate;
            Parity = parity;
            DataBits = dataBits;
            StopBits = stopBits;
            // Handshake is not a constructor argument, so set the property before Open to change
            // it.
            Handshake = Handshake.None;
        }

        public int BaudRate { get; set; }
        public int DataBits { get; set; }
        public Handshake Handshake { get; set; }

        /// <summary>
        /// Sends the prepared KNIX command and reports setup mode only if the device answers OK. A
        /// closed port gives false instead of the exception SendImmediateCommand would throw. A
        /// silent device is asked up to six times, with a 10 second response timeout each.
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

        /// <summary>
        /// False before the first Open and after Close, since Close sets m_commPort to null.
        /// </summary>
        public override bool IsOpen
        {
            get
            {
                if (m_commPort != null)
                {
                    return m_commPort.IsOpen;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Anything the device sends unprompted within 100 ms counts as streaming.
        /// </summary>
        public bool IsStreaming
        {
            get
            {
                if (m_commPort != null)
                {
                    // Old input is dropped first so only bytes arriving during the wait count. Any
                    // unread data is lost.
                    m_commPort.DiscardInBuffer();         
                    Thread.Sleep(100);

                    return m_commPort.BytesToRead > 0 ? true : false;
                }
                else
                {
                    return false;
                }
            }
        }

        public Parity Parity { get; set; }
        public string PortName { get; set; }
        public StopBits StopBits { get; set; }

        /// <summary>
        /// The names the OS reports, for use as PortName.
        /// </summary>
        public static string[] GetPortNames()
        {
            return SerialPort.GetPortNames();
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Called with false only from the finalizer, which leaves the managed port alone.
        /// m_disposed makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Close disposes and clears an open port. The check below catches a port that
                // exists but was never opened or has closed.
                Close();

                if (m_commPort != null)
                {
                    m_commPort.Dispose();
                }
                GC.SuppressFinalize(this);
            }
            m_disposed = true;
        }

        /// <summary>
        /// With a delay, the delay follows every character, so a five character command with a 20
        /// ms delay takes at least 100 ms. Returns the text as given, not what the device received.
        /// </summary>
        protected override string SendDataImpl(string data, int characterDelay)
        {
            if (characterDelay > 0)
            {
                char[] data2send = data.ToCharArray();

                foreach (char ch in data2send)
                {
                    m_commPort.Write(ch.ToString());
                    Thread.Sleep(characterDelay);
                }
            }
            else
            {
                m_commPort.Write(data);
            }

            return data;
        }

        /// <summary>
        /// Sends the command and keeps calling the processor until a reply is settled. The log gets
        /// the command and every successful receive.
        /// </summary>
        protected override string WriteCommandToDevice(string command, int characterDelay, bool removeEcho, ReceiveProcessor receiveProcessor)
        {
            StringBuilder dataReceivedStringBuilder = new StringBuilder(255);
            m_commPort.DiscardInBuffer(); // make sure we don't have any old data laying in the receive buffer

            string dataToSend = command;

            WriteCommLog(dataToSend, true);

            SendData(dataToSend, characterDelay);

            Thread.Sleep(50); // Allow time for port to up

            string receivedData = "";
            bool removeEchoButNoData = false;

            while (true)
            {
                // The same builder and the sent text are passed on every pass.
                receiveProcessor.Receive(dataReceivedStringBuilder, dataToSend);

                if (receiveProcessor.ReceiveProcessStatus == ReceiveProcessStatus.Success)
                {
                    string receivedDataString = dataReceivedStringBuilder.ToString();

                    WriteCommLog(receivedDataString, false);

                    // Without echo removal the first successful receive is returned as is.
                    if (removeEcho)
                    {
                        string trimmedEchoData = StripEcho(command, receivedDataString);

                        // A reply that was only the echo sets the flag for the rest of this call.
                        if (trimmedEchoData.Length == 0 && receivedDataString.Length > 0)
                        {
                            removeEchoButNoData = true;
                        }

                        receivedData = trimmedEchoData;
                    }
                    else
                    {
                        receivedData = receivedDataString;
                        break;
                    }
                }

                // Keeps receiving while the status is Unknown, or while nothing beyond the echo
                // has come back. Otherwise the loop ends with the last stripped reply, which is
                // empty if no receive succeeded.
                if ((receivedData.Length == 0 && removeEchoButNoData && receiveProcessor.ReceiveProcessStatus == ReceiveProcessStatus.Success) || receiveProcessor.ReceiveProcessStatus == ReceiveProcessStatus.Unknown)
                {
                    continue;
                }
                else break;
            }

            return receivedData;
        }

        /// <summary>
        /// Relays each processor event through OnReceiving.
        /// </summary>
        private void receiveProcessor_Receiving(object sender, ReceivingEventArgs e)
        {
            OnReceiving(e);
        }
        #region IIndicatorCommunications Members

        /// <summary>
        /// Does nothing unless the port is open. Afterwards IsOpen is false and Open builds a new
        /// SerialPort.
        /// </summary>
        public void Close()
        {
            if (IsOpen)
            {
                m_commPort.Close(); // we don't shutDown rs232
                m_commPort.Dispose();
                m_commPort = null;
            }
        }

        /// <summary>
        /// Retrieves data that has no termination character.  The response timeout will be 400 ms, the character delay will be 0, and the command echo will be removed.  Data will not be filtered to exclude trigger and filter events.
        /// </summary>
        /// <param name="command">The command to send to the device.</param>
        /// <returns>The data stream from the device.</returns>
        public string GetNonTerminatedData(string command)
        {
            TimeSpan waitDelay = TimeSpan.FromMilliseconds(400);

            return GetNonTerminatedData(command, 0, true, waitDelay);
        }

        /// <summary>
        /// Retrieves data that has no termination character.
        /// </summary>
        /// <param name="command">The command to send to the device.</param>
        /// <param name="characterDelay">The delay in milleseconds in between each character that is sent to the device.</param>
        /// <param name="removeEcho">if true, the echo of the command will be removed from the returned data.</param>
        /// <param name="waitDelay">The time span to wait if no data has streamed from the device.  This allows streaming to occur.  Once data begins to the stream again, the wait will be reset.</param>
        /// <returns>The streaming data from the device.</returns>
        public string GetNonTerminatedData(string command, int characterDelay, bool removeEcho, TimeSpan waitDelay)
        {
            if (!IsOpen)
            {
                throw new InvalidOperationException("Can not send while the connection is closed.");
            }

            String data = "";

            // The exchange runs on a pool thread but the caller blocks on Result, so this call is
            // synchronous. Exceptions thrown inside arrive wrapped in an AggregateException.
            Task<string> receivePhase = new Task<string>(() =>
                {
                    WaitDelayReceiveProcessor receiveProcessor = new WaitDelayReceiveProcessor(waitDelay, m_commPort);

                    try
                    {
                        // Subscribed inside the task so adding and removing the handler bracket
                        // the exchange.
                        receiveProcessor.Receiving += new EventHandler<ReceivingEventArgs>(receiveProcessor_Receiving);

                        return WriteCommandToDevice(command, characterDelay, removeEcho, receiveProcessor);
                    }
                    finally
                    {
                        // A new delegate for the same method and instance matches the one added,
                        // so this removes it.
                        receiveProcessor.Receiving -= new EventHandler<ReceivingEventArgs>(receiveProcessor_Receiving);
                    }

                });

            receivePhase.Start();

            data = receivePhase.Result;

            return data;
        }

        /// <summary>
        /// Retrieves data with a given terminator.  The response timeout will be 10 seconds and the character delay will be 0.
        /// This overload will look for both kinds of terminators "\r" or "\r\n".
        /// </summary>
        /// <param name="command">The command to send to the device.</param>
        /// <returns>The streaming data from the device.</returns>
        public string GetTerminatedData(string command)
        {
            TimeSpan responseTimeout = TimeSpan.FromMilliseconds(10000);
            List<string> terminators = new List<string>();
            terminators.Add("\r\n"); // Needed for OVER commands
            terminators.Add("\r");
            
            return GetTerminatedData(command, 0, responseTimeout, terminators);
        }

        /// <summary>
        /// Retrieves data with a given terminator.
        /// </summary>
        /// <param name="command">The command to send to the device.</param>
        /// <param name="characterDelay">The delay in milleseconds in between each character that is sent to the device.</param>
        /// <param name="responseTimeout">The time span to wait for the device to respond.  If the responseTimeout is exceeded, the response will be returned as-is up to the point where the timeout occurred.</param>
        /// <param name="terminators">The terminators on which to collect data.</param>
        /// <returns>The streaming data from the device.</returns>
        public string GetTerminatedData(string command, int characterDelay, TimeSpan responseTimeout, List<string> terminators)
        {
            if (!IsOpen)
            {
                throw new InvalidOperationException("Can not send while the connection is closed.");
            }

            StringBuilder dataReceivedStringBuilder = new StringBuilder(255);

            // m_commPort is not null here because IsOpen was true.
            ResponseTimeoutReceiveProcessor receiveProcessor = new ResponseTimeoutReceiveProcessor(responseTimeout, terminators, m_commPort);

            receiveProcessor.Receiving += new EventHandler<ReceivingEventArgs>(receiveProcessor_Receiving);

            try
            {
                string receivedData = "";

                Task<string> receivePhase = new Task<string>(() =>
                    {
                        // Echo removal is always on for terminated data.
                        return WriteCommandToDevice(command, characterDelay, true, receiveProcessor);
                    });

                receivePhase.Start();

                receivedData =receivePhase.Result;

                return receivedData;
            }
            finally
            {
                receiveProcessor.Receiving -= new EventHandler<ReceivingEventArgs>(receiveProcessor_Receiving);
            }
        }

        /// <summary>
        /// A new SerialPort is built on each Open from the current property values, so settings
        /// changed while open take effect only after Close and Open. An open port is left as it is.
        /// </summary>
        public void Open()
        {
            if (!IsOpen)
            {
                m_commPort = new SerialPort(PortName, BaudRate, Parity, DataBits, StopBits);
                m_commPort.ReadTimeout = 5000; // Appears we have to have a hard-coded timeout, else it waits for ever.
                m_commPort.Handshake = Handshake;
                m_commPort.Open();
            }
        }

        /// <summary>
        /// Sends an imediate command and wait until the OK terminator is received.  The responseTimeout will be 10 seconds and the command will be retried up to 5 times.
        /// </summary>
        /// <param name="command">The command to send to the device.</param>
        /// <returns>Wether or not the command succeded.</returns>
        public bool SendImmediateCommand(string command)
        {
            // Ten seconds and five retries, so up to six sends in all.
            TimeSpan responseTimeout = TimeSpan.FromMilliseconds(10000);

            return SendImmediateCommand(command, 0, responseTimeout, 5);
        }

        /// <summary>
        /// Sends an imediate command and wait until the OK terminator is received.
        /// </summary>
        /// <param name="command">The command to send to the device.</param>
        /// <param name="characterDelay">The delay in milleseconds in between each character that is sent to the device.</param>
        /// <param name="responseTimeout">The time span to wait for the device to respond.  If the responseTimeout is exceeded, the response will be returned as-is up to the point where the timeout occurred.</param>
        /// <param name="maxRetryCount">The maximum number of times to retry the command if no confirmation is returned from the device.</param>
        /// <returns>Wether or not the command succeded.</returns>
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

            // One processor serves every attempt.
            ResponseTimeoutReceiveProcessor receiveProcessor = new ResponseTimeoutReceiveProcessor(responseTimeout, terminators, m_commPort);

            receiveProcessor.Receiving += new EventHandler<ReceivingEventArgs>(receiveProcessor_Receiving);

            try
            {
                while (true)
                {
                    Task<string> receivePhase = new Task<string>(() =>
                    {
                        return WriteCommandToDevice(command, characterDelay, true, receiveProcessor);
                    });

                    receivePhase.Start();

                    receivedData = receivePhase.Result;

                    // OK is checked first, so a reply holding both OK and an error text counts as
                    // success. Each text must end in a carriage return to match.
                    if (receivedData.Contains("OK\r"))
                    {
                        return true;
                    }
                    else if (receivedData.Contains("??\r") || receivedData.Contains("? Unknown Command\r") || receivedData.Contains("? Bad Parameter\r"))
                    {
                        Debug.WriteLine("ERROR MESSAGE RECEIVED - command:" + command);
                        return false;
                    }
                    else
                    {
                        // Any other reply, including an empty one, counts as unconfirmed and the
                        // command is sent again.
                        retryCount++;
                    }

                    // retryCount counts unconfirmed sends, so maxRetryCount 5 allows six sends and
                    // 0 allows one.
                    if (retryCount > maxRetryCount)
                    {
                        Debug.WriteLine("RETRY EXCEEDED - command:" + command);
                        return false;
                    }
                }
            }
            finally
            {
                receiveProcessor.Receiving -= new EventHandler<ReceivingEventArgs>(receiveProcessor_Receiving);
            }
        }

        #endregion

        /// <summary>
        /// Null until Open and again after Close.
        /// </summary>
        protected SerialPort m_commPort;
        private bool m_disposed = false;

        /// <summary>
        /// Runs only if Dispose was never called, since Dispose(true) suppresses finalization.
        /// </summary>
        ~IndicatorCommunications232()
        {
            Dispose(false);
        }
    }
}
