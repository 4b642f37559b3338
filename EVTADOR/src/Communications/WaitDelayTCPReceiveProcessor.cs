/*
 * Reads from a TCP network stream until no data has arrived for a fixed delay, appending the
 * decoded text to the caller's buffer. Unlike the serial version, the delay is not scaled by baud
 * rate, and Receiving is raised only after an actual read. If a handler sets Cancel, the read ends
 * with Cancelled; otherwise the quiet period ends it with Success.
 */
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;

namespace EVTADOR.Communications
{
	public class WaitDelayTCPReceiveProcessor : ReceiveProcessor
	{
		private readonly TimeSpan _waitDelay;
		private readonly NetworkStream _networkStream;
		private readonly Encoding _encoding;
		private ReceiveProcessStatus _receiveProcessStatus;

		public WaitDelayTCPReceiveProcessor(TimeSpan waitDelay, NetworkStream networkStream, Encoding encoding)
		{
			Debug.Assert(waitDelay > TimeSpan.Zero, "waitDelay must be greater than zero.");
			if (waitDelay <= TimeSpan.Zero)
				throw new ArgumentException("waitDelay must be greater than zero.");

			Debug.Assert(networkStream != null, "networkStream can not be null.");
			if (networkStream == null)
				throw new ArgumentNullException("networkStream can not be null.");

			_waitDelay = waitDelay;
			_networkStream = networkStream;
			_encoding = encoding;
			StripLinefeeds = true;
		}

		public override void Receive(StringBuilder inputBuffer, string outgoingCommand)
		{
			// The cast drops fractional milliseconds, so a 250.7 ms delay ends the read after more
			// than 250 ms of quiet.
			int waitMilliseconds = (int)_waitDelay.TotalMilliseconds;
			var lastCharReceived = new Stopwatch();
			byte[] bytes = new byte[1024];
			int bufLen;
			string tempBuffer;

			_receiveProcessStatus = ReceiveProcessStatus.Unknown;

			// prime stopwatch
			lastCharReceived.Start();

			// With no data available, the loop spins on DataAvailable until the stopwatch passes
			// the delay; the loop has no other exit besides cancellation.
			while (true)
			{
				if (_networkStream.DataAvailable)
				{
					// Reads at most 1024 bytes per pass, so a longer reply arrives over several
					// passes, each appended in turn.
					bufLen = _networkStream.Read(bytes, 0, bytes.Length);
					tempBuffer = _encoding.GetString(bytes, 0, bufLen);

					// Checked before linefeeds are removed, so a chunk holding only "\n" still
					// restarts the quiet timer.
					if (tempBuffer.Length > 0)
					{
						lastCharReceived.Reset();
						lastCharReceived.Start();
					}

					if (StripLinefeeds)
						tempBuffer = tempBuffer.Replace("\n", "");

					inputBuffer.Append(tempBuffer);
					var e = new ReceivingEventArgs(inputBuffer.Length, false);
					OnReceiving(e);

					if (e.Cancel)
					{
						_receiveProcessStatus = ReceiveProcessStatus.Cancelled;
						return;
					}

					Array.Clear(bytes, 0, bytes.Length);
				}

				if (lastCharReceived.Elapsed.TotalMilliseconds > waitMilliseconds)
				{
					// if time from last character received is greater than delay processing complete
					break;
				}
			}

			_receiveProcessStatus = ReceiveProcessStatus.Success;
		}

		public override ReceiveProcessStatus ReceiveProcessStatus
		{
			get { return _receiveProcessStatus; }
		}

		public bool StripLinefeeds { get; set; }
	}
}
