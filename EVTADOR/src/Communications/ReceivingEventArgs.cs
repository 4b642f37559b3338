/*
 * Carries the received byte count to Receiving handlers, which may set Cancel to stop the receive.
 */
using System;

namespace EVTADOR.Communications
{
	/// <summary>
	/// Summary description for ReceivingEventArgs.
	/// </summary>
	public class ReceivingEventArgs : EventArgs
	{
		public ReceivingEventArgs(int bytesReceived, bool cancel)
		{
			BytesReceived = bytesReceived;
			Cancel = cancel;
		}

		public int BytesReceived { get; }

		public bool Cancel { get; set; }
	}
}
