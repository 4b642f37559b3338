/*
 * Factory contract that wraps an accepted Socket in an ICustomTcpClient.
 */
using System.Net.Sockets;

namespace Common.IO.Net
{
   public interface ICustomTcpClientFactory
   {
      ICustomTcpClient Create(Socket socket);
   }
}
