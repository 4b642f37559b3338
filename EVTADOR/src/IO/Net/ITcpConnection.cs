/*
 * Represents one client connection that begins, sends data, closes and raises IdleTimeout.
 */
using System;

namespace EVTADOR.IO.Net
{
	public interface ITcpConnection
	{
		ICustomTcpClient Client { get; }

		void Begin();
		void Close();
		event EventHandler<EventArgs> IdleTimeout;
		void SendData(string data);
	}
}
