/*
 * Protocol contract: callers feed ReceivedData into Receive, and subscribers get CommandReceived
 * or BufferCleared events.
 */
using System;

namespace Common.IO
{
   public interface IProtocol
   {
      event EventHandler BufferCleared;

      event EventHandler<CommandReceivedEventArgs> CommandReceived;

      void Receive(ReceivedData receivedData);
   }
}
