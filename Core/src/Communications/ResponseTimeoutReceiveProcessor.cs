using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace Core.Communications
{
	/// <summary>
	///     Represents the method used to receive data.
	/// </summary>
	public class ResponseTimeoutReceiveProcessor : ReceiveProcessor
	{
		private readonly List<string> _terminators;
		private bool _stripLinefeeds;
		private ReceiveProcessStatus _receiveProcessStatus;
		private readonly TimeSpan _responseTimeout;
		private SerialPort _serialPort;

		/// <summary>
		/// Linefeed stripping is on by default; terminators should therefore not rely on a "\n".
		/// </summary>
		public ResponseTimeoutReceiveProcessor(TimeSpan responseTimeout, List<string> terminators, SerialPort serialPort)
		{
			_responseTimeout = responseTimeout;
			_terminators = terminators;
			_stripLinefeeds = true;
			_serialPort = serialPort;
		}

		#region Methods

		/// <summary>
		///     The method used to receive data from the port.
		/// </summary>
		/// <param name="inputBuffer">Input buffer where the data is stored.</param>
		public override void Receive(StringBuilder inputBuffer, string outgoingCommand)
		{
			var temporaryBuffer = new byte[1024];
			// Reset on every call so a previous outcome is never reported for this receive.
			_receiveProcessStatus = ReceiveProcessStatus.Unknown;
			var startTime = NativeMethods.timeGetTime();

			do
			{
				var buffer = _serialPort.ReadExisting();
				if (_stripLinefeeds)
				{
					// Removed before appending, so the buffer and the terminator search never see
					// "\n".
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

					// When the instrument echoes the command, only text past the command's length
					// is searched, so a terminator inside the echo does not end the receive early.
					if (localBuf.Contains(outgoingCommand))
					{
						// Assumes the echo begins the buffer; Substring cuts by length from index
						// zero.
						var foundCommand = localBuf.Substring(outgoingCommand.Length);
						foreach (var terminator in _terminators)
						{
							if (foundCommand.Contains(terminator))   
							{
								_receiveProcessStatus = ReceiveProcessStatus.Success; //yes it does
								return;                         
							}
						}

					}
					else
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

				// Polls about every millisecond until the timeout; the timeout counts from the
				// call, not from the last data.
				Thread.Sleep(1);
			} while (unchecked(NativeMethods.timeGetTime() - startTime) <= _responseTimeout.TotalMilliseconds);

			// Reached only when no terminator was found before the deadline; data already appended
			// stays in inputBuffer.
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
