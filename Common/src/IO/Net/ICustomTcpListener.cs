/*
 * TCP listener contract: Start it, poll Pending, Accept either a wrapped client or a raw
 * TcpClient, then Stop it.
 */
using System.Net.Sockets;

namespace Common.IO.Net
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
