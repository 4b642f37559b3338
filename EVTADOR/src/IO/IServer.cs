/*
 * A disposable server that starts, broadcasts a message to its clients and closes.
 */
using System;

using System.Net.Sockets;
using System.Timers;

using EVTADOR.IO;

namespace EVTADOR.IO
{
	public interface IServer : IDisposable
	{
		void Broadcast(string message);
		void Close();
		void Start();
	}
}
