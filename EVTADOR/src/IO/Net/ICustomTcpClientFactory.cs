/*
 * Wraps an accepted Socket in an ICustomTcpClient.
 */
using System.Net.Sockets;

namespace EVTADOR.IO.Net
{
	public interface ICustomTcpClientFactory
	{
		ICustomTcpClient Create(Socket socket);
	}
}
