using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Text;

namespace EVTADOR.Communications
{
	/// <summary>
	/// Summary description for IndicatorCommunications.
	/// </summary>
	public class IndicatorCommunications485 : IndicatorCommunications232, IIndicatorCommunications, IDisposable
	{
		public IndicatorCommunications485(byte address, string portName, int baudRate, Parity parity,
			int dataBits, StopBits stopBits, StreamWriter commLogStream)
			: base(portName, baudRate, parity, dataBits, stopBits, commLogStream)
		{
			// A byte cannot exceed 255, so only zero needs rejecting.
			if (address < 1)
			{
				throw new ArgumentOutOfRangeException("Address must be between 1 and 255");
			}

			_address = (char)address;
		}

		public IndicatorCommunications485(byte address)
		{
			if (address < 1)
			{
				throw new ArgumentOutOfRangeException("Address must be between 1 and 255");
			}

			_address = (char)address;
		}

		/// <summary>
		/// Removes the STX, ETX, and address from the incoming string.
		/// </summary>
		protected string Unwrap(string incomingData)
		{
			int addressPos = -1;
			int etxPos = -1;

			Debug.WriteLine("DeWrap In:" + incomingData);

			string returnString = "";

			if (incomingData.Length >= 5)
			{
				addressPos = incomingData.IndexOf('\x02');
				if (addressPos > -1)
				{
					etxPos = incomingData.IndexOf("\x03\r", addressPos);
					if (etxPos > -1)
					{
						// The address is the single character right after STX.
						char gotAddress = char.Parse(incomingData.Substring(addressPos + 1, 1));
						if (gotAddress == _address)
						{
							returnString = incomingData.Substring(addressPos + 2, etxPos - addressPos - 2) + "\r";
						}
					}
				}
			}

			Debug.WriteLine("DeWrap Out:" + returnString);

			return returnString;
		}

		/// <summary>
		/// Produces STX, address character, the data, then CR if the data lacked one; no ETX is
		/// added.
		/// </summary>
		protected string Wrap(string outgoingData)
		{
			StringBuilder returnString = new StringBuilder();
			Debug.WriteLine("Wrap In:" + outgoingData);

			returnString.Append('\x02');
			returnString.Append(_address.ToString());
			returnString.Append(outgoingData);

			// Make sure the message ends with a CR.
			if (!outgoingData.EndsWith("\r"))
			{
				returnString.Append("\r");
			}

			Debug.WriteLine("Wrap Out:" + returnString);

			return returnString.ToString();
		}

		/// <summary>
		/// Write the commandText to the device and process the result based on the the setup flags.
		/// </summary>
		protected override string WriteCommandToDevice(string command, int characterDelay,
			bool removeEcho, ReceiveProcessor receiveProcessor)
		{
			StringBuilder inputBuffer = new StringBuilder(255);

			// Before writing, flush the inbound buffer.
			m_commPort.DiscardInBuffer();

			// Wrap the command
			string wrapped = Wrap(command);

			WriteCommLog(wrapped, true);

			SendData(wrapped, characterDelay);
			string retString = "";

			bool sawEcho = false;

			// Sometimes the echo comes back in pieces, so we need to watch for
			// entire echo until we either get it or a final result.
			do
			{
				// The buffer is never cleared between passes, so each pass sees everything
				// received so far.
				receiveProcessor.Receive(inputBuffer, wrapped);

				string tempString = inputBuffer.ToString();
				WriteCommLog(tempString, false);

				if (removeEcho)
				{
					// The echo is matched against the wrapped text that was sent.
					string strippedString = StripEcho(wrapped, tempString);
					// Only the echo has arrived so far, so keep receiving until something follows
					// it.
					if (strippedString.Length == 0 && tempString.Length > 0)
					{
						sawEcho = true;
					}

					retString = strippedString;
				}
				else
				{
					retString = tempString;
					break;
				}
			} while (retString.Length == 0 && sawEcho && receiveProcessor.ReceiveProcessStatus == ReceiveProcessStatus.Success);

			// Unwrap returns an empty string if only an echo or a foreign reply arrived.
			return Unwrap(retString);
		}

		public byte Address
		{
			get { return (byte)_address; }
			set
			{
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException("Address must be between 1 and 255");
				}

				_address = (char)value;
			}
		}

		private char _address = '\0';
	}
}
