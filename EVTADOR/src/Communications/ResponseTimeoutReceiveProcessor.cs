/*
 * Reads a serial port into the caller's buffer until a terminator string appears or a timeout
 * passes, leaving the outcome in ReceiveProcessStatus for the caller to check. Each pass appends
 * waiting text, raises Receiving so handlers can cancel, then searches for a terminator.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;

namespace EVTADOR.Communications
{
	/// <summary>
	/// This ReceiveProcessor provides a return status based on reaching
	/// a specific data value, or based on timeout.
	/// </summary>
	public class ResponseTimeoutReceiveProcessor : ReceiveProcessor
	{
		private ReceiveProcessStatus _receiveProcessStatus;
		private readonly TimeSpan _responseTimeout;
		private readonly SerialPort _serialPort;
		private readonly List<string> _terminators;

		public ResponseTimeoutReceiveProcessor(TimeSpan responseTimeout,
			List<string> terminators,
			SerialPort serialPort)
		{
			_responseTimeout = responseTimeout;
			_terminators = terminators;
			StripLinefeeds = true;
			_serialPort = serialPort;
		}

		public override void Receive(StringBuilder inputBuffer, string outgoingCommand)
		{
			// Reset so that a status from an earlier call is never reported for this one.
			_receiveProcessStatus = ReceiveProcessStatus.Unknown;

			int start = NativeMethods.timeGetTime();

			// Runs at least once, so a zero timeout still reads the port a single time.
			do
			{
				string temp = _serialPort.ReadExisting();

				if (StripLinefeeds)
				{
					temp = temp.Replace("\n", "");
				}

				inputBuffer.Append(temp);

				// Action based on how many bytes we have received...
				if (inputBuffer.Length > 0)
				{
					ReceivingEventArgs args = new ReceivingEventArgs(inputBuffer.Length, false);
					OnReceiving(args);

					if (args.Cancel)
					{
						_receiveProcessStatus = ReceiveProcessStatus.Cancelled;
						return;
					}

					string test = inputBuffer.ToString();

					// When the echo of the sent command is present, the first characters up to its
					// length are skipped, so a terminator inside the echoed command does not
					// count.
					if (test.Contains(outgoingCommand))
					{
						// search for terminator after the echo.
						string echostripped = test.Substring(outgoingCommand.Length);
						foreach (string term in _terminators)
						{
							if (echostripped.Contains(term))
							{
								_receiveProcessStatus = ReceiveProcessStatus.Success;
								return;
							}
						}
					}
					else
					{
						// search all the data for terminators
						foreach (string term in _terminators)
						{
							if (test.Contains(term))
							{
								_receiveProcessStatus = ReceiveProcessStatus.Success;
								return;
							}
						}
					}
				}
			} while (unchecked(NativeMethods.timeGetTime() - start) <= _responseTimeout.TotalMilliseconds);

			// Reached only if no terminator or cancel ended the loop; unchecked subtraction keeps
			// the elapsed time right across timer wrap.
			_receiveProcessStatus = ReceiveProcessStatus.TimeoutElapsed;
		}

		public override ReceiveProcessStatus ReceiveProcessStatus
		{
			get { return _receiveProcessStatus; }
		}

		public bool StripLinefeeds { get; set; }
	}
}
