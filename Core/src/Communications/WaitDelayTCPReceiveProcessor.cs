using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;

namespace Core.Communications
{
	/// <summary>
	///     Represents the method used to receive data.
	/// </summary>
	public class WaitDelayTCPReceiveProcessor : ReceiveProcessor
	{
		private readonly TimeSpan _waitDelay;
		private readonly NetworkStream _networkStream;
		private ReceiveProcessStatus _receiveProcessStatus;
		private bool _stripLinefeeds;
		private readonly Encoding _encoding;

		public WaitDelayTCPReceiveProcessor(TimeSpan waitDelay, NetworkStream networkStream, Encoding encoding)
		{
			if (waitDelay <= TimeSpan.Zero)
			{
				throw new ArgumentException("waitDelay must be greater than zero.");
			}

			if (networkStream == null)
			{
				throw new ArgumentNullException("networkStream can not be null.");
			}

			_waitDelay = waitDelay;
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
			// Unlike the serial version, no baud-based factor applies over TCP.
			var waitDelayMilliseconds = (int)_waitDelay.TotalMilliseconds;
			var temporaryBuffer = new byte[1024];
			_receiveProcessStatus = ReceiveProcessStatus.Unknown;
			var stopWatch = new Stopwatch();
			stopWatch.Start();

			int bytesRead;
			string buffer;
			ReceivingEventArgs args;
			TimeSpan elapsed;

			do
			{
				if (_networkStream.DataAvailable)
				{
					// Read the stream into the byte array
					bytesRead = _networkStream.Read(temporaryBuffer, 0, temporaryBuffer.Length);
					buffer = _encoding.GetString(temporaryBuffer, 0, bytesRead);

					// Any decoded data restarts the quiet window.
					if (buffer.Length > 0)
					{
						stopWatch.Reset();
						stopWatch.Start();
					}

					if (_stripLinefeeds)
					{
						buffer = buffer.Replace("\n", "");
					}

					inputBuffer.Append(buffer);

					//notify data has arrived
					args = new ReceivingEventArgs(inputBuffer.Length, false);
					OnReceiving(args);
					//should we abandon the receive effort?
					if (args.Cancel)
					{
						_receiveProcessStatus = ReceiveProcessStatus.Cancelled;
						return;
					}

					// Clearing is not needed for correctness because only bytesRead bytes are
					// decoded.
					Array.Clear(temporaryBuffer, 0, temporaryBuffer.Length); //clear temorary buffer
				}

				elapsed = stopWatch.Elapsed;
			} while (elapsed.TotalMilliseconds <= waitDelayMilliseconds);

			// Success means only that the line went quiet; an empty inputBuffer also reaches here.
			_receiveProcessStatus = ReceiveProcessStatus.Success;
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
