using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;

namespace Core.Communications
{
	/// <summary>
	///     Represents the method used to receive data.
	/// </summary>
	public class ResponseTimeoutTCPReceiveProcessor : ReceiveProcessor
	{
		private readonly TimeSpan _responseTimeout;

		private readonly List<string> _terminators;
		private readonly NetworkStream _networkStream;
		private ReceiveProcessStatus _receiveProcessStatus;
		private bool _stripLinefeeds;
		private readonly Encoding _encoding;

		/// <summary>
		/// Linefeed stripping is on by default; the encoding decodes each raw read into text.
		/// </summary>
		public ResponseTimeoutTCPReceiveProcessor(TimeSpan responseTimeout, List<string> terminators, NetworkStream networkStream, Encoding encoding)
		{
			_responseTimeout = responseTimeout;
			_terminators = terminators;
			_networkStream = networkStream;
			_encoding = encoding;
			_stripLinefeeds = true;
		}


		#region Methods

		/// <summary>
		///     The method used to receive data from the port.
		/// </summary>
		/// <param name="inputBuffer">Input buffer where the data is stored.</param>
		public override void Receive(StringBuilder inputBuffer, string outgoingCommand)
		{
			var temporaryBuffer = new byte[1024];
			_receiveProcessStatus = ReceiveProcessStatus.Unknown;

			var startTime = NativeMethods.timeGetTime();

			do
			{
				// Checked first so Read does not block; with no data the loop spins without
				// sleeping until the deadline.
				if (_networkStream.DataAvailable)
				{
					// Read the stream into the byte array
					var bytesRead = _networkStream.Read(temporaryBuffer, 0, temporaryBuffer.Length);
					// Each read is decoded separately, so a multi-byte character split across two
					// reads decodes incorrectly.
					var buffer = _encoding.GetString(temporaryBuffer, 0, bytesRead);

					if (_stripLinefeeds)
					{
						buffer = buffer.Replace("\n", "");
					}

					inputBuffer.Append(buffer);

					//Did anything come in?
					if (inputBuffer.Length > 0)
					{
						//notify data has arrived
						var receivingEventArgs = new ReceivingEventArgs(inputBuffer.Length, false);
						OnReceiving(receivingEventArgs);
						//should we abandon the receive effort?
						if (receivingEventArgs.Cancel)
						{
							_receiveProcessStatus = ReceiveProcessStatus.Cancelled;
							return;
						}

						//We have something to examine.
						//Get the data in a useful form.
						var localBuf = inputBuffer.ToString();

						// Same echo handling as the serial processor: text after the echoed
						// command's length is searched for a terminator.
						if (localBuf.Contains(outgoingCommand))
						{
							var foundCommand = localBuf.Substring(outgoingCommand.Length);
							foreach (var terminator in _terminators)
							{
								if (foundCommand.Contains(terminator))  
								{
									_receiveProcessStatus = ReceiveProcessStatus.Success; //yes it does
									return;                         
								}
							}
						}else
						{
							foreach (var terminator in _terminators)
							{
								if (localBuf.Contains(terminator)) //Does our received data contain the response terminator
								{
									_receiveProcessStatus = ReceiveProcessStatus.Success; //yes it does
									return;                         //return to caller
								}
							}
						}
					}

					Array.Clear(temporaryBuffer, 0, temporaryBuffer.Length); //clear temorary buffer
				}

			} while (unchecked(NativeMethods.timeGetTime() - startTime) <= _responseTimeout.TotalMilliseconds);

			// Only reached if no terminator arrived before responseTimeout measured from the start
			// of the call.
			_receiveProcessStatus = ReceiveProcessStatus.TimeoutElapsed;
		}
		#endregion Methods

		#region Properties

		/// <summary>
		///     Gets whether the data was completely received.
		/// </summary>
		public override ReceiveProcessStatus ReceiveProcessStatus => _receiveProcessStatus;

		public bool StripLinefeeds
		{
			get => _stripLinefeeds;
			set => _stripLinefeeds = value;
		}

		#endregion Properties
	}
}
