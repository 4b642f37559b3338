/*
 * Base for indicator connections. SendData raises Sending and then hands the data to the derived
 * SendDataImpl, while Receiving is offered for subclasses to raise. Traffic is logged to an
 * optional writer with control characters spelled out. It also provides a tick-count busy-wait
 * delay and normalises the line endings of outgoing commands. Derived classes supply the open and
 * setup state and the actual port I/O.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Core.Communications
{
    public abstract class IndicatorCommunications
    {
        /// <summary>
        /// A null writer turns logging off; text defaults to ASCII.
        /// </summary>
        protected IndicatorCommunications(StreamWriter commLogStream = null)
        {
            CommLogStream = commLogStream;
            Encoding = Encoding.ASCII;
        }
        public event EventHandler<ReceivingEventArgs> Receiving;
        public event EventHandler<SendingEventArgs> Sending;

        /// <summary>
        /// Busy-waits on Environment.TickCount (NativeMethods.timeGetTime); it yields every
        /// 25 polls so other threads can run. Returns the elapsed milliseconds.
        /// </summary>
        protected int Delay(int milliseconds)
        {
            int start = NativeMethods.timeGetTime();
            // timeGetTime wraps around, so times are compared by their difference rather than
            // directly.
            int end = unchecked(start + milliseconds);
            int current = start;
            int i = 0;

            // For example, with start near int.MaxValue and 10 ms, end wraps to a negative number,
            // yet current - end stays negative until 10 ms pass. A zero or negative delay skips
            // the loop and returns 0.
            while (unchecked(current - end) < 0)
            {
                // Because i starts at 0, the first poll also yields, and after that every 25th
                // poll does.
                if ((i % 25) == 0)
                {
                    Thread.Sleep(0);
                    i = 0;
                }

                i++;
                current = NativeMethods.timeGetTime();
            }
            return unchecked(current - start);
        }

        protected void OnReceiving(ReceivingEventArgs e)
        {
            if (Receiving != null) Receiving(this, e);
        }


        protected void OnSending(SendingEventArgs e)
        {
            if (Sending != null) Sending(this, e);
        }

        protected string StripEcho(string command, string data)
        {
            // Removes only a leading copy of command; an echo found elsewhere in data is left in
            // place, and data is then returned unchanged.
            if (data.StartsWith(command)) return data.Substring(command.Length);

            return data;
        }

        protected void WriteCommLog(string data, bool isOutput)
        {
            if (CommLogStream != null)
            {
                // \r -> <CR>
                // \n -> <LF>
                // \x02 -> <STX>
                // \x03 -> <ETX>
                string str = data.Replace("\r", "<CR>");
                str = str.Replace("\n", "<LF>");
                str = str.Replace("\t", "<TAB>");
                str = str.Replace("\x02", "<STX>");  // STX
                str = str.Replace("\x03", "<ETX>");  // ETX

                // " IN" is padded to the width of "OUT" so logged lines align, and the Flush after
                // each line keeps the file current.
                CommLogStream.WriteLine(string.Format("{0} [{1}] :{2}", (isOutput) ? "OUT" : " IN", DateTime.Now.ToLongTimeString(), str));
                CommLogStream.Flush();
            }
        }

        public abstract bool IsInSetupMode { get; }
        public abstract bool IsOpen { get; }

        protected StreamWriter CommLogStream { get; private set; }

        public Encoding Encoding { get; set; }

        protected static class NativeMethods
        {
            public static int timeGetTime() => Environment.TickCount;
        }

        public static string PrepareOutgoingCommand(string command)
        {
            Debug.Assert(command != null);

            // Sending \r\n on rs-232 bothers the indicator.  So, just send the final \r.
            if (command.EndsWith("\r\n")) command = command.Substring(0, command.Length - 1);

            // A missing \r is appended after the cut: "W\r\n" becomes "W\r" and "W" becomes "W\r",
            // while "W\n" becomes "W\n\r" because only a trailing \r\n is cut.
            if (!command.EndsWith("\r")) command += "\r";

            return command;
        }

        // Sends a string to the indicator.
        public virtual string SendData(string data, int characterDelay)
        {
            // The open check runs before the null check. Listeners get the trimmed text, while
            // SendDataImpl receives data unchanged.
            if (!IsOpen) throw new InvalidOperationException("Can not send data while the connection is closed.");
            if (data == null) throw new ArgumentNullException("data can not be null");

            OnSending(new SendingEventArgs(data.Trim()));  // Raise the sending event.

            return SendDataImpl(data, characterDelay);
        }

        protected abstract string SendDataImpl(string data, int characterDelay);

        protected abstract string WriteCommandToDevice(string command, int characterDelay, bool removeEcho, ReceiveProcessor receiveProcessor);
    }
}
