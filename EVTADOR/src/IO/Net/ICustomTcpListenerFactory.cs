/*
 * Creates a listener bound to the given IP address and port.
 */
using System.Net;

namespace EVTADOR.IO.Net
{
	public interface ICustomTcpListenerFactory
	{
		ICustomTcpListener Create(IPAddress address, int port);
	}
}
