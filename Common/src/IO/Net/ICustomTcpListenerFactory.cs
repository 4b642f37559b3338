/*
 * Factory contract that creates a listener for a given IP address and port.
 */
using System.Net;

namespace Common.IO.Net
{
   public interface ICustomTcpListenerFactory
   {
      ICustomTcpListener Create(IPAddress address, int port);
   }
}
