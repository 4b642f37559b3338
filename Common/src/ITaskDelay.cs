/*
 * Awaitable delay abstraction that takes a duration and a cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Common
{
   public interface ITaskDelay
   {
      Task Delay(TimeSpan delay, CancellationToken token);
   }
}
