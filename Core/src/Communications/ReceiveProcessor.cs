using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Core.Communications
{
	/// <summary>
	///     Handles the details of receiving data from the hardware.
	/// </summary>
	public abstract class ReceiveProcessor
	{
		#region Event Raisers

		/// <summary>
		/// Raised by each concrete processor after appending data, so subscribers can inspect the
		/// running length and set Cancel to stop the receive.
		/// </summary>
		protected void OnReceiving(ReceivingEventArgs e)
		{
			Receiving?.Invoke(this, e);
		}

		#endregion

		#region Methods

		/// <summary>
		///     Receives data into the input buffer.
		/// </summary>
		/// <param name="inputBuffer">Data received.</param>
		public abstract void Receive(StringBuilder inputBuffer, string outgoingCommand);

		/// <summary>
		///     Delays for the required amount of milliseconds and returns the number of milliseconds that the thread was suspend
		///     ed.
		/// </summary>
		/// <param name="milliseconds">The number of milliseconds to sleep.</param>
		/// <returns>The number of milliseconds that the thread was suspended.</returns>
		protected int Delay(int milliseconds)
		{
			// timeGetTime returns wrapping milliseconds; the loop compares the time elapsed
			// since startTime against milliseconds, so the result is elapsed time.
			var startTime = NativeMethods.timeGetTime();
			var timePassed = startTime;
			var count = 0;

			while (unchecked(timePassed - startTime) < milliseconds)
			{
				// Yields the time slice once every 25 polls instead of on every poll, keeping the
				// wait tight without holding the CPU continuously.
				if (count % 25 == 0)
				{
					Thread.Sleep(0);
					count = 0;
				}

				count++;
				timePassed = NativeMethods.timeGetTime();
			}

			// Can exceed the request by the clock resolution, e.g. asking for 10 may return 11.
			return unchecked(timePassed - startTime);
		}

		protected static class NativeMethods
		{
			public static int timeGetTime() => Environment.TickCount;
		}

		#endregion

		#region Properties

		/// <summary>
		///     Gets whether the data was completely received.
		/// </summary>
		public abstract ReceiveProcessStatus ReceiveProcessStatus { get; }

		#endregion

		#region Events

		public event EventHandler<ReceivingEventArgs> Receiving;

		#endregion
	}
}
