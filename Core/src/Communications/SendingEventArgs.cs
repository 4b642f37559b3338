using System;

namespace Core.Communications
{
	/// <summary>
	///     Represents the event args used by the transmit event of <see cref="ISerialPort" />
	/// </summary>
	public class SendingEventArgs : EventArgs
	{
		#region Fields

		private string _command;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Carries the outgoing command for subscribers before it is written; the value cannot be
		/// changed afterwards.
		/// </summary>
		public SendingEventArgs(string command)
		{
			_command = command;
		}

		#endregion

		#region Properties

		/// <summary>
		///     Gets the command that will be sent to the instrument.
		/// </summary>
		public string Command => _command;

		#endregion
	}
}
