/*
 * Passes each ITaskDelay wait straight to Task.Delay, whose task ends as cancelled if the token is
 * cancelled first.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common;

namespace Core.Common
{
	/// <summary>
	/// ITaskDelay over Task.Delay.
	/// </summary>
	public class TaskDelayAdapter : ITaskDelay
	{
		public Task Delay(TimeSpan delay, CancellationToken token)
		{
			return Task.Delay(delay, token);
		}
	}
}
