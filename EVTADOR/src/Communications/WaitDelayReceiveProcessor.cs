/*
 * Reads from a serial port until the line has been quiet for a set delay, stretching the delay at
 * low baud rates. Receive appends each chunk to the caller's buffer, raises Receiving after every
 * poll so that a handler can cancel, and records Cancelled or Success in ReceiveProcessStatus. It
 * never reports a timeout, because a quiet line is how it normally ends.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Text;

namespace EVTADOR.Communications
{
	public class WaitDelayReceiveProcessor : ReceiveProcessor
	{
		private readonly TimeSpan _waitDelay;
		private readonly SerialPort _serialPort;
		private ReceiveProcessStatus m_receivProcessStatus;

		/// <summary>
		/// Rejects a non-positive delay and a null port; the asserts fire in debug builds, and the
		/// exceptions are thrown in every build.
		/// </summary>
		public WaitDelayReceiveProcessor(TimeSpan waitDelay, SerialPort serialPort)
		{
			Debug.Assert(waitDelay > TimeSpan.Zero, "waitDelay must be greater than zero.");
			if (waitDelay <= TimeSpan.Zero)
				throw new ArgumentException("waitDelay must be greater than zero.");

			Debug.Assert(serialPort != null, "serialPort can not be null.");
			if (serialPort == null)
				throw new ArgumentNullException("serialPort can not be null.");

			_waitDelay = waitDelay;
			_serialPort = serialPort;
			StripLinefeeds = true;
		}

		public override void Receive(StringBuilder inputBuffer, string outgoingCommand)
		{
			// Example: a 200 ms delay at 1200 baud gives 200 × 3 = 600 ms of quiet before the read
			// ends; the int cast drops any fraction.
			int waitMilliseconds = (int)(_waitDelay.TotalMilliseconds * GetBaudTimeFactor());
			var lastCharReceived = new Stopwatch();
			// The stopwatch starts before the first read, so if nothing ever arrives the loop
			// still ends with Success after waitMilliseconds.
			lastCharReceived.Start();
			m_receivProcessStatus = ReceiveProcessStatus.Unknown;

			while (true)
			{
				string readBuffer = _serialPort.ReadExisting();

				// The length is checked before linefeeds are stripped, so a chunk holding only
				// "\n" still restarts the quiet timer.
				if (readBuffer.Length > 0)
				{
					lastCharReceived.Reset();
					lastCharReceived.Start();
				}

				if (StripLinefeeds)
					readBuffer = readBuffer.Replace("\n", "");

				inputBuffer.Append(readBuffer);
				// Raised on every pass of the loop, even when nothing new was read.
				var e = new ReceivingEventArgs(inputBuffer.Length, false);
				OnReceiving(e);

				if (e.Cancel)
				{
					m_receivProcessStatus = ReceiveProcessStatus.Cancelled;
					return;
				}

				if (lastCharReceived.Elapsed.TotalMilliseconds > waitMilliseconds)
				{
					// if time from last character received is greater than delay processing complete
					break;
				}
			}

			m_receivProcessStatus = ReceiveProcessStatus.Success;
		}

		protected float GetBaudTimeFactor()
		{
			// Any baud rate without a matching case, such as 19200 or 115200, keeps the factor of
			// 1.0.
			float racFactor = 1.0f;

			if (_serialPort.BaudRate == 300)
				racFactor = 10.0f;
			else if (_serialPort.BaudRate == 600)
				racFactor = 7.0f;
			else if (_serialPort.BaudRate == 1200)
				racFactor = 3.0f;
			else if (_serialPort.BaudRate == 2400)
				racFactor = 2.0f;
			else if ((_serialPort.BaudRate == 4800) || (_serialPort.BaudRate == 9600))
				racFactor = 1.5f;

			return racFactor;
		}

		public override ReceiveProcessStatus ReceiveProcessStatus
		{
			get { return m_receivProcessStatus; }
		}

		public bool StripLinefeeds { get; set; }
	}
}
