/*
 * Disposable server contract that starts, broadcasts a string message and closes.
 */
using System;

namespace Common.IO
{
   public interface IServer : IDisposable
   {
      void Broadcast(string message);

      void Close();

      void Start();
   }
}
