using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Communications
{
    /// <summary>
    /// Represents a connection to a serial display.
    /// </summary>
    public class IndicatorCommunications232 : IndicatorCommunications, IDisposable, IIndicatorCommunications
    {
        private int m_baudRate;
        protected SerialPort m_commPort;
        private int m_dataBits;
        private Boolean m_disposed;
        private Handshake m_handshake;
        private Parity m_parity;
        private String m_portName;
        private StopBits m_stopBits;

        /// <summary>
        /// Initializes a new instance of <see cref="IndicatorCommunications232"/>.
        /// </summary>
        public IndicatorCommunications232()
            : this("COM1", 9600, Parity.None, 8, StopBits.One, null)
        {
        }

        public IndicatorCommunications232(String portName, Int32 baudRate, Parity parity, Int32 dataBits, StopBits stopBits, StreamWriter commLogStream) 
            : base(commLogStream)
        {
            m_portName = portName;
            m_baudRate = baudRate;
            m_parity = parity;
            m_dataBits = dataBits;
            m_stopBits = stopBits;
            // Handshaking is not a constructor argument. It starts as None and can be changed
            // through the Handshake property before Open.
            m_handshake = Handshake.None;
        }

        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        /// <remarks>Calls <see cref="Close"/> and <see cref="IDisposable.Dispose"/> on the communications
        /// connection.</remarks>
        protected virtual void Dispose(Boolean disposing)
        {
            // A second call does nothing.
            if (m_disposed) return;

            if (disposing)
            {
                this.Close();
                // This covers a port that exists but is already closed, which Close leaves alone.
                if (m_commPort != null) m_commPort.Dispose();

                // Suppressing finalization only on an explicit Dispose keeps the finalizer from
                // running after cleanup has finished.
                GC.SuppressFinalize(this);
            }
            m_disposed = true;
        }

        protected override String SendDataImpl(String data, Int32 characterDelay)
        {
            // With a delay each character is written separately and the delay also follows the
            // last one. For example, 10 characters at 5 ms take at least 50 ms. A write that does
            // not finish within WriteTimeout throws.
            if (characterDelay > 0)
            {
                foreach (var character in data.ToCharArray()) {
                    m_commPort.Write(character.ToString());
                    Thread.Sleep(characterDelay);
                }
            }
            else
            {
                m_commPort.Write(data);
            }

            // The data is returned unchanged, whether it was sent in one write or one character at
            // a time.
            return data;
        }

        protected override String WriteCommandToDevice(String command, Int32 characterDelay, Boolean removeEcho, ReceiveProcessor receiveProcessor)
        {            
            StringBuilder dataBuffer = new StringBuilder(255);

            // We won't need to recieve (i.e. ID) anything that came before this...
            m_commPort.DiscardInBuffer();

            String cmd = command;
            this.WriteCommLog(cmd, true);
            this.SendData(cmd, characterDelay);

            // If we have a really long command, then the echo may not actually be complete yet.
            // If we have already thrown that data away then we can mssiterpret the BUSY response
            // as the confirmation of the immediate commadn because of the echo.
            var threadId = Thread.CurrentThread.ManagedThreadId;
            Thread.Sleep(25);

            string lastData = "";
            var hasSkippedEcho = false;
            do
            {
                receiveProcessor.Receive(dataBuffer, cmd);
                if (receiveProcessor.ReceiveProcessStatus == ReceiveProcessStatus.Success)
                {
                    string receieveData = dataBuffer.ToString();
                    this.WriteCommLog(receieveData, false);

                    threadId = Thread.CurrentThread.ManagedThreadId;

                    if (removeEcho)
                    {
                        String strippedCommand = StripEcho(command, receieveData);

                        // The reply was only the echoed command, so the real response has not
                        // arrived yet. This flag is never reset, so every later empty successful
                        // result keeps the loop reading.
                        if (strippedCommand.Length == 0 && receieveData.Length > 0)
                        {
                            hasSkippedEcho = true;
                        }

                        lastData = strippedCommand;
                    }
                    else
                    {
                        // Without echo removal the first successful receive is returned as is,
                        // even if it is empty.
                        lastData = receieveData;
                        break;
                    }
                }
            } while (lastData.Length == 0 && hasSkippedEcho && receiveProcessor.ReceiveProcessStatus == ReceiveProcessStatus.Success || receiveProcessor.ReceiveProcessStatus == default(ReceiveProcessStatus));

            return lastData;
        }

        private static String MakeSpecialCharactersPrintable(String data)
        {
            // CRLF and LFCR are replaced before the lone CR and LF; in the other order a CRLF pair
            // would come out as <CR><LF>.
            return data.Replace("\r\n", @"<CRLF>")
                       .Replace("\n\r", @"<CRLF>")
                       .Replace("\r", @"<CR>")
                       .Replace("\n", @"<LF>")
                       .Replace("\x002", @"<STX>")
                       .Replace("\x003", @"<ETX>");
        }

        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the <see cref="IndicatorCommunications232"/>
        /// object is reclaimed by garbage collection.
        /// </summary>
        /// <remarks>See: <a href="http://msdn2.microsoft.com/en-us/library/fs2xkftw.aspx" target="_blank">
        /// Fnalizers (C# Programming Guide)</a> at MSDN.com.</remarks>
        ~IndicatorCommunications232()
        {
            // The finalizer passes false, so the port, which may already be finalized, is never
            // touched here. Only the flag is set.
            Dispose(false);
        }

        private void receiveProcessor_Receiving(Object sender, ReceivingEventArgs e)
        {
            // This passes the processor's receive progress on to this object's own subscribers.
            this.OnReceiving(e);
        }

        #region IIndicatorCommunications Members

        /// <summary>
        /// Close the response monitoring.
        /// </summary>
        public void Close()
        {
            // The port is disposed and cleared only while it is open. A non-null port that is
            // closed is left for Dispose to release.
            if (this.IsOpen)
            {
                m_commPort.Close();
                m_commPort.Dispose();
                // Setting the field to null makes IsOpen false, so the next Open builds a new
                // port.
                m_commPort = null;
            }
        }

        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Writes a <see cref="String"/> to the indicator and waits the default 400 milliseconds
        /// for a response combining all responses into one <see cref="String"/>.
        /// </summary>
        /// <param name="command">The <see cref="String"/> to write to the indicator.</param>
        /// <returns>The recieved <see cref="String"/>.</returns>
        public String GetNonTerminatedData(String command)
        {
            // The reply ends after 400 ms without new data. No character delay is used and the
            // echo is removed.
            var waitDelay = TimeSpan.FromMilliseconds(400L);
            return GetNonTerminatedData(command, 0, true, waitDelay);
        }

        /// <summary>
        /// Writes a <see cref="String"/> to the indicator and waits up to <paramref name="waitDelay"/> for
        /// a response before assuming the command has finished sending response data combining all
        /// responses into one <see cref="String"/>.
        /// </summary>
        /// <param name="command">The <see cref="String"/> to write to the indicator.</param>
        /// <param name="characterDelay">The amount of time in milliseconds to wait between sending
        /// characters of <paramref name="command"/>.</param>
        /// <param name="waitDelay">The amount of time to wait for a response to <paramref name="command"/>.</param>
        /// <param name="removeEcho">True if the echoed <paramref name="command"/> should be removed from the response.</param>
        /// <returns>The recieved <see cref="String"/>.</returns>
        /// <exception cref="InvalidOperationException">Port is closed.</exception>
        public String GetNonTerminatedData(String command, Int32 characterDelay, Boolean removeEcho, TimeSpan waitDelay)
        {
            if (!this.IsOpen) throw new InvalidOperationException("Can not send while the connection is closed.");

            Task<String> rtnData = new Task<String>(() => {
                // The processor is created inside the task, so its handler is attached and removed
                // on the same thread that does the exchange.
                var receiveProcessor = new WaitDelayReceiveProcessor(waitDelay, m_commPort);
                try
                {
                    receiveProcessor.Receiving += receiveProcessor_Receiving;
                    return this.WriteCommandToDevice(command, characterDelay, removeEcho, receiveProcessor);
                }
                finally
                {
                    receiveProcessor.Receiving -= receiveProcessor_Receiving;
                }
            });
            rtnData.Start();
            // Result blocks the caller until the task ends, and any exception from the port
            // arrives wrapped in an AggregateException.
            return rtnData.Result;
        }

        /// <summary>
        /// Returns the serial port names of the current machine.
        /// </summary>
        public static String[] GetPortNames()
        {
            return SerialPort.GetPortNames();
        }

        /// <summary>
        /// Writes a <see cref="String"/> to the indicator and waits the default 10 seconds
        /// for a response terminated by a carriage return or carriage return/line feed.
        /// </summary>
        /// <param name="command">The <see cref="String"/> to write to the indicator.</param>
        /// <returns>The recieved <see cref="String"/>.</returns>
        public String GetTerminatedData(String command)
        {
            // The default waits up to 10 seconds for a reply ending in CRLF or CR, with no
            // character delay.
            var responseTimeout = TimeSpan.FromMilliseconds(10000L);

            var terminators = new List<String>();
            terminators.Add("\r\n");
            terminators.Add("\r");
            return GetTerminatedData(command, 0, responseTimeout, terminators);
        }

        public String GetTerminatedData(String command, Int32 characterDelay, TimeSpan responseTimeout, List<String> terminators)
        {
            if (!this.IsOpen) throw new InvalidOperationException("Can not send while the connection is closed.");

            var receiveProcessor = new ResponseTimeoutReceiveProcessor(responseTimeout, terminators, m_commPort);
            receiveProcessor.Receiving += receiveProcessor_Receiving;
            try
            {
                Task<String> rtnData = new Task<string>(() => {
                    return this.WriteCommandToDevice(command, characterDelay, true, receiveProcessor);
                });
                rtnData.Start();
                return rtnData.Result;
            }
            finally
            {
                receiveProcessor.Receiving -= receiveProcessor_Receiving;
            }
        }            
                        
        /// <summary>
        /// Attempts to open a connection to the serial port.
        /// </summary>
        /// <exception cref="IOException">The specified port could not be opened.</exception>
        /// <exception cref="ArgumentException">BaudRate, DataBits, Parity, Handshake, or Port property is invalid.</exception>
        /// <exception cref="InvalidOperationException">Port is already open.</exception>
        /// <exception cref="UnauthorizedAccessException">Access is denied to the port.</exception>
        public void Open()
        {
            // Calling Open on an open port does nothing.
            if (!this.IsOpen)
            {
                // The settings are copied only here, so changes to the properties take effect at
                // the next Open after a Close. The SerialPort constructor takes no handshake, so
                // it is set separately before opening.
                m_commPort = new SerialPort(m_portName, m_baudRate, m_parity, m_dataBits, m_stopBits);
                // Both timeouts are in milliseconds.
                m_commPort.ReadTimeout = 250;
                m_commPort.WriteTimeout = 250;
                m_commPort.Handshake = m_handshake;

                m_commPort.Open();
            }
        }

        /// <summary>
        /// Sends an immediate command to the indicator and waits up to 10 seconds for a response before assuming the 
        /// command has timed out.  The command and response are written to the communications log (if one exists).
        /// </summary>
        /// <param name="command">The <see cref="String"/> to write to the indicator.</param>
        /// <returns>True if the indicator responds "OK" to the command.  False is the response is anything else.</returns>
        /// <exception cref="InvalidOperationException">CommPort is closed.</exception>
        public Boolean SendImmediateCommand(String command)
        {            
            TimeSpan responseTimeout = TimeSpan.FromMilliseconds(10000L);
            return SendImmediateCommand(command, 0, responseTimeout, 5);
        }

        /// <summary>
        /// Sends an immediate command to the indicator and waits up to <paramref name="responseTimeout"/> for a response
        /// before assuming the command has timed out.  The command and response are written to the communications log
        /// (if one exists).
        /// </summary>
        /// <param name="command">The <see cref="String"/> to write to the indicator.</param>
        /// <param name="characterDelay">The amount of time in milliseconds to wait between sending
        /// characters of <paramref name="command"/>.</param>
        /// <param name="responseTimeout">The amount of time to wait for a response to <paramref name="command"/>.</param>
        /// <param name="maxRetryCount">The maximum number of times to resend the command if the indicator responds
        /// neither "OK" nor with an error to the command.</param>
        /// <returns>True if the indicator responds "OK" to the command.  False is the response is anything else.</returns>
        /// <exception cref="InvalidOperationException">CommPort is closed.</exception>
        public Boolean SendImmediateCommand(String command, Int32 characterDelay, TimeSpan responseTimeout, Int32 maxRetryCount)
        {
            if (!this.IsOpen) throw new InvalidOperationException("Can not send while the connection is closed.");

            Int32 busyCount = 0;
            String data = "";
            List<String> terminators = new List<String>();
            terminators.Add("\r\n");
            terminators.Add("\r");

            // One processor serves every retry, and the handler is removed in the finally block
            // even when a send throws.
            var receiveProcessor = new ResponseTimeoutReceiveProcessor(responseTimeout, terminators, m_commPort);
            receiveProcessor.Receiving += receiveProcessor_Receiving;
            try
            {
                do
                {
                    Task<String> rtnData = new Task<String>(() => {
                        return this.WriteCommandToDevice(command, characterDelay, true, receiveProcessor);
                        
                    });
                    rtnData.Start();
                    data = rtnData.Result;
                    // Contains matches "OK\r" anywhere in the reply. It is checked before the
                    // error texts, so a reply holding both counts as success.
                    if (data.Contains("OK\r"))
                    {
                        return true;
                    }
                    else if (data.Contains("??\r") || data.Contains("? Unknown Command\r") || data.Contains("? Bad Parameter\r"))
                    {
                        return false;
                    }

                    // The loop runs while busyCount <= maxRetryCount, so the command is sent
                    // maxRetryCount + 1 times. The default of 5 gives up to 6 sends of 10 seconds
                    // each, about a minute in the worst case. A negative count still sends once.
                    busyCount++;                 
                } while (busyCount <= maxRetryCount);
                return false;
            }
            finally
            {
                receiveProcessor.Receiving -= receiveProcessor_Receiving;
            }
        }

        #endregion

        #region Public Properties
        
        /// <summary>
        /// Gets or sets the serial port communication baud rate.
        /// </summary>
        public Int32 BaudRate
        {
            get { return m_baudRate; }
            set 
            { 
                m_baudRate = value;                
            }
        }

        /// <summary>
        /// Gets or sets the data bits per byte to be used in serial port communication.
        /// </summary>
        public Int32 DataBits
        {
            get { return m_dataBits; }
            set { m_dataBits = value; }
        }

        /// <summary>
        /// Gets or sets the serial port communication handshaking.
        /// </summary>
        public Handshake Handshake
        {
            get { return m_handshake; }
            set { m_handshake = value; }
        }

        /// <summary>
        /// Returns True of the indicator responds to 'KNIX' in OME Emulation Mode.
        /// </summary>
        public override Boolean IsInSetupMode
        {
            get
            {
                // Reading this property sends a command with the default timeout and retries, so
                // it can block for about a minute.
                return this.IsOpen && this.SendImmediateCommand(PrepareOutgoingCommand("KNIX"));                
            }
        }

        /// <summary>
        /// Returns True if the serial port is open.
        /// </summary>
        public override Boolean IsOpen
        {
            get { return m_commPort != null && m_commPort.IsOpen; }
        }

        /// <summary>
        /// Returns true if the indicator keeps sending data after the input buffer has been discarded.
        /// </summary>
        public Boolean IsStreaming
        {
            get 
            {
                if (m_commPort != null)
                {
                    // This throws away any unread input before measuring. Bytes that arrive within
                    // 100 ms of the discard mean the indicator is sending without being asked.
                    m_commPort.DiscardInBuffer();
                    Thread.Sleep(100);
                    return m_commPort.BytesToRead > 0;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the parity-checking protocol.
        /// </summary>
        public Parity Parity
        {
            get { return m_parity; }
            set { m_parity = value; }
        }
        
        /// <summary>
        /// Gets or sets the serial port to use.
        /// </summary>
        public String PortName
        {
            get { return m_portName; }
            set { m_portName = value; }
        }

        /// <summary>
        /// Gets or sets the standard number of stopbits per byte.
        /// </summary>
        public StopBits StopBits
        {
            get { return m_stopBits; }
            set { m_stopBits = value; }
        }
        
        #endregion
    }
}
