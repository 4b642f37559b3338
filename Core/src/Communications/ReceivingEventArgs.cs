using System;

namespace Core.Communications
{
	/// <summary>
	///     Class that represents event args for the <see cref="ReceiveProcessor.Receiving" /> event.
	/// </summary>
	public class ReceivingEventArgs : EventArgs
	{
		#region Fields

		/// <summary>
		/// Cancel is settable so a Receiving handler can write back to the processor that raised
		/// the event.
		/// </summary>
		private bool _cancel;
		private int _bytesReceived;

		#endregion

		#region Constructors

		/// <summary>
		/// bytesReceived is filled with the StringBuilder length, so it counts characters after any
		/// linefeed stripping rather than raw bytes.
		/// </summary>
		public ReceivingEventArgs(int bytesReceived, bool cancel)
		{
			_bytesReceived = bytesReceived;
			_cancel = cancel;
		}

		#endregion

		#region Properties

		/// <summary>
		///     Gets a value indicating whether to abandon the receive attempt.
		/// </summary>
		public bool Cancel
		{
			get => _cancel;
			set => _cancel = value;
		}

		public int BytesReceived => _bytesReceived;

		#endregion
	}
}
