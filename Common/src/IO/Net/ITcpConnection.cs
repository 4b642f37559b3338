/*
 * Disposable TCP connection over an ICustomTcpClient: Begin starts it, SendData writes strings,
 * and IdleTimeout signals that the connection has gone idle.
 */
using System;

namespace Common.IO.Net
{
   public interface ITcpConnection : IDisposable
   {
      ICustomTcpClient Client { get; }

      event EventHandler<EventArgs> IdleTimeout;

      void Begin();

      void Close();

      void SendData(string data);
   }
}
