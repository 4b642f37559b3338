using System;
using System.IO;
using System.IO.Ports;
using System.Text;

namespace Core.Communications
{
    /// <summary>
    /// RS-485 variant: each command is framed with this device's address, and replies are accepted
    /// only when they carry the same address.
    /// </summary>
    public class IndicatorCommunications485 : IndicatorCommunications232
    {
        private char _address;
        #region ctor

        /// <summary>
        /// RS-485 Indicator Communications Class
        /// </summary>
        /// <param name="address">The indicator address</param>
        public IndicatorCommunications485(byte address, string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits, StreamWriter commLogStream) : 
            base(portName, baudRate, parity, dataBits, stopBits, commLogStream)
        {
            // A byte cannot exceed 255, so only zero needs rejecting.
            if (address < 1) throw new ArgumentOutOfRangeException("Address must be between 1 and 255");
            _address = (char) address;
        }

        public IndicatorCommunications485(byte address)
        {
            if (address < 1) throw new ArgumentOutOfRangeException("Address must be between 1 and 255");
            _address = (char) address;
        }

        #endregion

        #region private method
        //
        /// <summary>
        /// extract the payload in packet format
        /// </summary>
        /// <param name="incomingData">full packet data</param>
        /// <returns>extracted payload</returns>
        protected string Unwrap(string incomingData)
        {
            int stxi = -1;
            string result = "";
            char rsAddress;

            // extract the payload in packet format  
            // msg type<STX><address>payload<ETX><CR> 
            if (incomingData.Length >= 5)
            { // valid minimun packet length
                stxi = incomingData.IndexOf((char)0x02);
                if (stxi > -1)
                { // <STX>
                    if (incomingData.IndexOf("\x03\r", stxi) > -1)
                    { // && <ETX><CR> 
                        // The address is the character right after STX; a reply for another device
                        // yields an empty string.
                        rsAddress = char.Parse(incomingData.Substring(stxi + 1, 1));
                        if (rsAddress == _address)
                        {
                            // exclude the transfer format and send the content to the router
                            result = incomingData.Substring(stxi + 2, incomingData.Length - stxi - 4) + "\r"; // payload
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Wrap the command with the transfer format
        /// </summary>
		/// <param name="outgoingData">The command to wrap.</param>
        protected string Wrap(string outgoingData)
        {
            var tempCommand = new StringBuilder();

            // PC->indicator -> msg type <STX><address>payload<CR> 
            tempCommand.Append((char)0x02); // msg type = 0x02
            // The address goes out as a single raw character, not as decimal digits.
            tempCommand.Append(_address.ToString());
            tempCommand.Append(outgoingData);

            // "\r" error prevention
            if (!outgoingData.EndsWith("\r"))
            {
                tempCommand.Append("\r");
            }

            return tempCommand.ToString();
        }

        #endregion

        protected override string WriteCommandToDevice(string command, int characterDelay, bool removeEcho, ReceiveProcessor receiveProcessor)
        {
            var buffer = new StringBuilder(255);

            // Clearing stale input first keeps a previous reply from being taken as the answer to
            // this command.
            m_commPort.DiscardInBuffer();

            string wrappedData = Wrap(command);
            WriteCommLog(wrappedData, true);

            // Calls the public SendData, so the closed-port check and Sending event apply to the
            // framed text.
            SendData(wrappedData, characterDelay);

            // Receive the data and strip the echo
            string result = "";
            bool receiveAgain = false;

            do
            {
                // The processor is given the framed text that was sent, not the bare command.
                receiveProcessor.Receive(buffer, wrappedData);
                string receivedData = buffer.ToString();

                WriteCommLog(receivedData, false);

                if (removeEcho)
                {

                    // The echo is compared against the framed command that was sent, starting with STX.
                    string echoedData = StripEcho(wrappedData, receivedData);  // Sends data terminates in a carriage return.

                    // Only an echo was received, so receive again.
                    if (echoedData.Length == 0 && receivedData.Length > 0)
                    {
                        receiveAgain = true;
                    }

                    result = echoedData;
                }
                else
                {
                    result = receivedData;
                    break;
                }
            } while ((result.Length == 0) && (receiveAgain) && receiveProcessor.ReceiveProcessStatus == ReceiveProcessStatus.Success);


            // Unwrap runs on both paths, so replies missing the frame or from another address come
            // back empty.
            return Unwrap(result);
        }

        public byte Address
        {
            get
            {
                return (byte)_address;
            }

            set
            {
                if (value < 1) throw new ArgumentOutOfRangeException("Address must be between 1 and 255");
                _address = (char)value;
            }
        }

    }
}
