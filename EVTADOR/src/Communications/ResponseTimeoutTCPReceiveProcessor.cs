/*
 * Reads an indicator's reply from a TCP network stream until a terminator string appears or the
 * response timeout passes, appending the decoded text to the caller's buffer. Each read raises
 * Receiving so that a handler can cancel, and the outcome is left in ReceiveProcessStatus for the
 * caller to check after Receive returns. When the buffer holds the echoed outgoing command,
 * terminators are searched for only past the command's length, so a terminator inside the echo
 * does not end the read.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;

namespace EVTADOR.Communications
{
	public class ResponseTimeoutTCPReceiveProcessor : ReceiveProcessor
	{
		private readonly TimeSpan _responseTimeout;
		private readonly List<string> _terminators;
		private readonly NetworkStream _networkStream;
		private readonly Encoding _encoding;
		private ReceiveProcessStatus _receiveProcessStatus;

		public ResponseTimeoutTCPReceiveProcessor(TimeSpan responseTimeout, List<string> terminators, NetworkStream networkStream, Encoding encoding)
		{
			_responseTimeout = responseTimeout;
			_terminators = terminators;
			_networkStream = networkStream;
			_encoding = encoding;
			StripLinefeeds = true;
		}

		public override void Receive(StringBuilder inputBuffer, string outgoingCommand)
		{
			byte[] bytes = new byte[1024];
			string tempBuffer;
			int bufLen;
			int startTime;
			int nowTime;

			_receiveProcessStatus = ReceiveProcessStatus.Unknown;

			// Tick values are compared against TotalMilliseconds; the unchecked subtraction keeps
			// the elapsed difference correct if the tick counter wraps past int.MaxValue.
			startTime = NativeMethods.timeGetTime();

			// Polls DataAvailable without blocking, so with no data the loop spins until the
			// timeout; because it is a do-while, it runs once even for a zero timeout.
			do
			{
				if (_networkStream.DataAvailable)
				{
					bufLen = _networkStream.Read(bytes, 0, bytes.Length);
					tempBuffer = _encoding.GetString(bytes, 0, bufLen);

					// Linefeeds are removed before appending, so the buffer, the length passed to
					// Receiving and the terminator search all see text without them.
					if(StripLinefeeds)
						tempBuffer = tempBuffer.Replace("\n", "");

					inputBuffer.Append(tempBuffer);

					if (inputBuffer.Length > 0)
					{
						var e = new ReceivingEventArgs(inputBuffer.Length, false);
						OnReceiving(e);

						if (e.Cancel)
						{
							_receiveProcessStatus = ReceiveProcessStatus.Cancelled;
							return;
						}

						string buffer = inputBuffer.ToString();

						if (buffer.Contains(outgoingCommand))
						{
							// the stream contains the echoed outgoing command so remove it to avoid confusion
							string s = buffer.Substring(outgoingCommand.Length);
							// Example: for command "XA" and terminator "\r", a buffer of "XA"
							// gives an empty s and reading continues, while "XA12\r" gives s =
							// "12\r" and the read succeeds. An empty command matches every buffer
							// and leaves s whole.
							foreach (string termString in _terminators)
							{
								if (s.Contains(termString))
								{
									_receiveProcessStatus = ReceiveProcessStatus.Success;
									return;
								}
							}
						}
						else
						{
							foreach (string termString in _terminators)
							{
								if (buffer.Contains(termString))
								{
									_receiveProcessStatus = ReceiveProcessStatus.Success;
									return;
								}
							}
						}
					}

					Array.Clear(bytes, 0, bytes.Length);
				}

				nowTime = NativeMethods.timeGetTime();
			} while (unchecked(nowTime - startTime) <= _responseTimeout.TotalMilliseconds);

			// Reached only when no terminator was found in time; the buffer keeps whatever did
			// arrive.
			_receiveProcessStatus = ReceiveProcessStatus.TimeoutElapsed;
		}

		public override ReceiveProcessStatus ReceiveProcessStatus
		{
			get { return _receiveProcessStatus; }
		}

		public bool StripLinefeeds { get; set; }
	}
}
