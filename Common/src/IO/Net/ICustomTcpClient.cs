/*
 * TCP client contract that exposes its sockets, its activity and liveness flags, and Close.
 */
using System.Net.Sockets;

namespace Common.IO.Net
{
   public interface ICustomTcpClient
   {
      bool IsConnectionAlive { get; }

      bool Active { get; }

      Socket Client { get; }

      Socket Socket { get; }

      void Close();
   }
}
