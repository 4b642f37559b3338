/*
 * Wraps a TCP client socket with activity and connection-alive checks and a Close method.
 */
using System.Net.Sockets;

namespace EVTADOR.IO.Net
{
	public interface ICustomTcpClient
	{
		bool Active { get; }
		Socket Client { get; }
		bool IsConnectionAlive { get; }
		Socket Socket { get; }

		void Close();
	}
}
