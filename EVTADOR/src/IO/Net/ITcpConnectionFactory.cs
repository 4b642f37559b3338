/*
 * Builds a connection object around an ICustomTcpClient.
 */
using System.Net.Sockets;

namespace EVTADOR.IO.Net
{
	public interface ITcpConnectionFactory
	{
		ITcpConnection Create(ICustomTcpClient client);
	}
}
