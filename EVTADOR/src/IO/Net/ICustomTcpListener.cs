/*
 * A TCP listener that starts, stops, checks for pending connections and accepts them as wrapped or
 * plain clients.
 */
using System.Net.Sockets;

namespace EVTADOR.IO.Net
{
	public interface ICustomTcpListener
	{
		ICustomTcpClient Accept();
		TcpClient AcceptTcpClient();
		bool Pending();
		void Start();
		void Stop();
	}
}
