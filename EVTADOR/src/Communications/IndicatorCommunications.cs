using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace EVTADOR.Communications
{
	/// <summary>
	/// Summary description for IndicatorCommunications.
	/// </summary>
	public abstract class IndicatorCommunications
	{
		protected IndicatorCommunications(StreamWriter commLogStream = null)
		{
			CommLogStream = commLogStream;
			Encoding = Encoding.ASCII;
		}

		/// <summary>
		/// Normalizes the terminator to a lone CR: "W\r\n" becomes "W\r", and "W" becomes "W\r".
		/// </summary>
		public static string PrepareOutgoingCommand(string command)
		{
			// If we are being passed a command with what appears to be
			// a <CR><LF> appended, strip off the <LF>.
			if (command.EndsWith("\r\n"))
			{
				command = command.Substring(0, command.Length - 1);
			}

			// Make sure the command is properly terminated
			if (!command.EndsWith("\r"))
			{
				command += "\r";
			}

			return command;
		}

		/// <summary>
		/// Triggered when bytes are being received.
		/// </summary>
		public event EventHandler<ReceivingEventArgs> Receiving;

		/// <summary>
		///     Write the data to the device without waiting for a response.
		/// </summary>
		public virtual string SendData(string data, int characterDelay)
		{
			if (!IsOpen)
			{
				throw new InvalidOperationException("Can not send data while the connection is closed.");
			}

			Debug.Assert(data != null, "data can not be null");
			if (data == null)
			{
				throw new ArgumentNullException("data can not be null");
			}

			// Listeners see the trimmed text, but the untrimmed data is what gets written.
			OnSending(new SendingEventArgs(data.Trim()));

			return SendDataImpl(data, characterDelay);
		}

		/// <summary>
		/// Triggered when bytes are being sent.
		/// </summary>
		public event EventHandler<SendingEventArgs> Sending;

		/// <summary>
		/// Gets the operating mode of the device.
		/// </summary>
		/// <value>The operating mode of the device.</value>
		public abstract bool IsInSetupMode { get; }

		/// <summary>
		/// Returns true the communications connection is currently open.
		/// </summary>
		public abstract bool IsOpen { get; }

		protected abstract string SendDataImpl(string data, int characterDelay);

		/// <summary>
		/// Busy-waits on the multimedia timer, yielding every 25 polls, and returns the
		/// milliseconds actually elapsed, which can exceed the request.
		/// </summary>
		protected int Delay(int milliseconds)
		{
			int start = NativeMethods.timeGetTime();
			// timeGetTime wraps, so the wait compares the elapsed difference from start, which
			// stays correct across the wrap.
			int curr = start;
			int counter = 0;

			while (unchecked(curr - start) < milliseconds)
			{
				// Give up a timeslice every so often.
				if (counter % 25 == 0)
				{
					Thread.Sleep(0);
					counter = 0;
				}

				counter++;
				curr = NativeMethods.timeGetTime();
			}

			return (curr - start);
		}

		protected void OnReceiving(ReceivingEventArgs e)
		{
			if (Receiving != null)
			{
				Receiving(this, e);
			}
		}

		protected void OnSending(SendingEventArgs e)
		{
			if (Sending != null)
			{
				Sending(this, e);
			}
		}

		/// <summary>
		/// Removes the command only when it is a prefix of the data; otherwise the data is returned
		/// unchanged.
		/// </summary>
		protected string StripEcho(string command, string data)
		{
			if (data.StartsWith(command))
			{
				string retString = data.Substring(command.Length);

				return retString;
			}

			return data;
		}

		/// <summary>
		/// Control characters are spelled out so each exchange fits on one readable log line;
		/// flushing after every line keeps the log current if the process stops.
		/// </summary>
		protected void WriteCommLog(string data, bool isOutput)
		{
			if (CommLogStream != null)
			{
				string output = data.Replace("\r", "<CR>");
				output = output.Replace("\n", "<LF>");
				output = output.Replace("\t", "<TAB>");
				output = output.Replace("\x02", "<STX>");
				output = output.Replace("\x03", "<ETX>");

				CommLogStream.WriteLine("{0} [{1}] :{2}", isOutput ? "OUT" : " IN", DateTime.Now.ToLongTimeString(), output);
				CommLogStream.Flush();
			}
		}

		protected StreamWriter CommLogStream { get; }

		protected abstract string WriteCommandToDevice(string command, int characterDelay, bool removeEcho, ReceiveProcessor receiveProcessor);

		/// <summary>
		/// Text encoding used for the communications.
		/// </summary>
		public Encoding Encoding { get; set; }

		/// <summary>
		/// Class of static extern functions in the Win32 DLL winmm.
		/// </summary>
		protected static class NativeMethods
		{
			/// <summary>
			/// Gets the current time.
			/// </summary>
			/// <returns>The current time value</returns>
			[DllImport("winmm.dll")]
			public static extern int timeGetTime();
		}
	}
}
