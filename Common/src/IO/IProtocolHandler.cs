/*
 * Disposable handler that turns a request string, along with connection details, into a response
 * string.
 */
using System;

namespace Common.IO
{
   public interface IProtocolHandler : IDisposable
   {
      string ProcessMessage(string connectionInfo, string request);
   }
}
