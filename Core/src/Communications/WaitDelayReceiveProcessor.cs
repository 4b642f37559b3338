using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Text;

namespace Core.Communications
{
	/// <summary>
	///     Represents the method used to receive data.
	/// </summary>
	public class WaitDelayReceiveProcessor : ReceiveProcessor
	{
		private SerialPort _serialPort;
		private bool _stripLinefeeds;
		private readonly TimeSpan _waitDelay;
		private ReceiveProcessStatus m_receivProcessStatus;

		/// <summary>
		/// Requires a positive quiet period and a port; linefeed stripping is on by default.
		/// </summary>
		public WaitDelayReceiveProcessor(TimeSpan waitDelay, SerialPort serialPort)
		{
			if (waitDelay <= TimeSpan.Zero)
			{
				throw new ArgumentException("waitDelay must be greater than zero.");
			}

			if (serialPort == null)
			{
				throw new ArgumentNullException("serialPort can not be null.");
			}

			_waitDelay = waitDelay;
			_serialPort = serialPort;
			_stripLinefeeds = true;
		}

		#region Methods

		/// <summary>
		///     Gets the amount the baud time needs to be multiplied by.
		/// </summary>
		/// <returns></returns>
		protected float GetBaudTimeFactor()
		{
			// Slower rates stretch the quiet window; e.g. at 1200 baud a 100 ms delay becomes 300
			// ms, and rates above 9600 keep factor 1.
			var result = 1f;
			if (_serialPort.BaudRate == 300)
			{
				result = 10f;
			}
			else if (_serialPort.BaudRate == 600)
			{
				result = 7f;
			}
			else if (_serialPort.BaudRate == 1200)
			{
				result = 3f;
			}
			else if (_serialPort.BaudRate == 2400)
			{
				result = 2f;
			}
			else if (_serialPort.BaudRate == 4800 || _serialPort.BaudRate == 9600)
			{
				result = 1.5f;
			}
			return result;
		}

		/// <summary>
		///     The method used to receive data from the port.
		/// </summary>
		/// <param name="inputBuffer">Input buffer where the data is stored.</param>
		public override void Receive(StringBuilder inputBuffer, string outgoingCommand)
		{
			// Truncated to whole milliseconds after scaling.
			var waitDelayMilliseconds = (int)(_waitDelay.TotalMilliseconds * GetBaudTimeFactor());
			var stopWatch = new Stopwatch();
			stopWatch.Start();
			m_receivProcessStatus = ReceiveProcessStatus.Unknown;

			var serialData = string.Empty;
			ReceivingEventArgs args;
			TimeSpan elapsed;

			do
			{
				serialData = _serialPort.ReadExisting();
				if (serialData.Length > 0)
				{
					// Restarting on each non-empty read makes the loop end only after the line has
					// been quiet for the full window.
					stopWatch.Reset();
					stopWatch.Start();
				}

				if (_stripLinefeeds)
				{
					serialData = serialData.Replace("\n", "");
				}

				inputBuffer.Append(serialData);

				//notify data has arrived
				args = new ReceivingEventArgs(inputBuffer.Length, false);
				// Raised on every poll, even when nothing arrived.
				OnReceiving(args);
				//should we abandon the receive effort?
				if (args.Cancel)
				{
					m_receivProcessStatus = ReceiveProcessStatus.Cancelled;
					return;
				}

				elapsed = stopWatch.Elapsed;
			} while (elapsed.TotalMilliseconds <= waitDelayMilliseconds);

			// Quiet line counts as success even if nothing was received at all.
			m_receivProcessStatus = ReceiveProcessStatus.Success;
		}

		#endregion Methods

		#region Properties

		/// <summary>
		///     Gets whether the data was completely received.
		/// </summary>
		public override ReceiveProcessStatus ReceiveProcessStatus => m_receivProcessStatus;

		public bool StripLinefeeds
		{
			get => _stripLinefeeds;
			set => _stripLinefeeds = value;
		}

		#endregion Properties
	}
}
