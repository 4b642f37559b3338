using System;

namespace EVTADOR.Communications
{
	/// <summary>
	/// This carries the command text to handlers of the Sending event.
	/// </summary>
	public class SendingEventArgs : EventArgs
	{
		public SendingEventArgs(string command)
		{
			Command = command;
		}

		public String Command { get; }
	}
}
