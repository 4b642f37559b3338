/*
 * Takes in received data and raises the CommandReceived and BufferCleared events.
 */
using System;
using Common.IO;

namespace EVTADOR.IO
{
	public interface IProtocol
	{
		event EventHandler<CommandReceivedEventArgs> CommandReceived;
		event EventHandler BufferCleared;

		void Receive(ReceivedData receivedData);
	}
}
