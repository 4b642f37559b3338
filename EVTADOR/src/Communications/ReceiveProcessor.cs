using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace EVTADOR.Communications
{
	/// <summary>
	/// Summary description for ReceiveProcessor.
	/// </summary>
	public abstract class ReceiveProcessor
	{
		/// <summary>
		/// Gets called when receiving bytes so we can react as per require to the conditions.
		/// </summary>
		public event EventHandler<ReceivingEventArgs> Receiving;

		/// <summary>
		/// Busy-waits on the multimedia timer, yielding every 25 polls, and returns the
		/// milliseconds actually elapsed.
		/// </summary>
		protected int Delay(int milliseconds)
		{
			int start = NativeMethods.timeGetTime();
			// Can overflow when timeGetTime is near its wrap, so the loop compares elapsed time instead.
			int curr = start;
			int counter = 0;

			while (unchecked(curr - start) < milliseconds)
			{
				// Give up a timeslice every so often.
				if (counter % 25 == 0)
				{
					Thread.Sleep(0);
					counter = 0;
				}

				counter++;
				curr = NativeMethods.timeGetTime();
			}

			return (curr - start);
		}

		/// <summary>
		/// Appends incoming text to inputBuffer until done; outgoingCommand lets the echo be told
		/// apart from the reply.
		/// </summary>
		public abstract void Receive(System.Text.StringBuilder inputBuffer, string outgoingCommand);
		public abstract ReceiveProcessStatus ReceiveProcessStatus { get; }

		protected void OnReceiving(ReceivingEventArgs e)
		{
			if (Receiving != null)
			{
				Receiving(this, e);
			}
		}

		/// <summary>
		/// Class of static extern functions in the Win32 DLL winmm.
		/// </summary>
		protected static class NativeMethods
		{
			/// <summary>
			/// Gets the current time.
			/// </summary>
			/// <returns>The current time value</returns>
			[DllImport("winmm.dll")]
			public static extern int timeGetTime();
		}
	}
}
