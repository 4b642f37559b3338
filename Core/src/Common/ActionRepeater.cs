/*
 * Runs one action over and over on a long-running background task at a fixed rate until it is
 * stopped. Initialize stores the action and turns the rate in hertz into a period. Start launches
 * the loop, which runs the action, times it with the injected clock, then waits out the rest of
 * the period through the injected delay. Stop cancels the shared token source and blocks until the
 * loop ends. Initialize must come before Start and cannot be called while the loop is active.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Common.Extensions;

namespace Core.Common
{
	/// <summary>
	/// Associated with a single acion
	/// </summary>
	public class ActionRepeater : IActionRepeater, IDisposable
	{
		private const double MINIMUM_PERIOD_DELAY_MS = 1;
		private const double DEFAULT_REPEAT_RATE_HZ = 1;
		private const double MAX_REPEAT_RATE_HZ = 100;

		private readonly IDateTime m_dateTime;
		private readonly ITaskDelay m_taskDelay;
		private Action m_action;
		/// <summary>
		/// Full period from one action start to the next, 1000 / rate, e.g. 20 ms at 50 Hz.
		/// </summary>
		private TimeSpan m_requiredRepeatDelay;
		private Task m_actionTask;
		private CancellationToken m_cancellationToken;
		private CancellationTokenSource m_cancellationTokenSource;

		public ActionRepeater(IDateTime dateTime, ITaskDelay taskDelay)
		{
			m_dateTime = dateTime;
			m_taskDelay = taskDelay;
		}

		public void Dispose()
		{
			// Stop runs first so the loop is finished with the token before its source is
			// disposed.
			Stop();
			m_cancellationTokenSource?.Dispose();
		}

		public void Start()
		{
			StartActionTask();
		}

		public void Initialize(Action action, double repeatRateHz)
		{
			if (IsTaskRunning(m_actionTask))
			{
				throw new InvalidOperationException("Unable to initialize action repeater while repeat action is running.");
			}

			m_action = action;
			m_requiredRepeatDelay = CalculateRepeatDelay(repeatRateHz);
		}

		public void Stop()
		{
			try
			{
				// An exception thrown by the action itself is none of the caught types, so it
				// propagates out of Stop.
				TryStopRepeatTask();
			}
			catch (TaskCanceledException)
			{
				// We don't care about these.
			}
			catch (OperationCanceledException)
			{
				// We don't care about these.
			}
			catch (AggregateException)
			{
				// We don't care about these.
			}
		}

		private static TimeSpan CalculateRepeatDelay(double rateHz)
		{
			var driveRate = ValidateRepeatRateHz(rateHz);

			return TimeSpan.FromMilliseconds(1000 / driveRate);
		}

		private TimeSpan CalculateRequiredLoopDelay(TimeSpan executionTime)
		{
			// Example: a 20 ms period and an 8 ms action leave 12 ms. A 25 ms action gives a
			// negative value, so the 1 ms minimum is used and the loop never skips waiting
			// entirely.
			var requiredLoopDelay = m_requiredRepeatDelay.Subtract(executionTime);
			if (requiredLoopDelay.TotalMilliseconds > 0)
			{
				return requiredLoopDelay;
			}

			return TimeSpan.FromMilliseconds(MINIMUM_PERIOD_DELAY_MS);
		}

		private Task CreateActionTaskAsync(CancellationToken cancellationToken)
		{
			// StartNew with an async lambda returns the outer task, which finishes at the lambda's
			// first await; Unwrap gives the inner task, which finishes when the loop ends.
			return Task.Factory.StartNew(

				async () =>
				{
					try
					{
						while (!cancellationToken.IsCancellationRequested)
						{
							await ExecuteActionAndDelayAsync(cancellationToken).ConfigureAwait(false);
						}
					}
					catch (TaskCanceledException)
					{
						// We don't care about these.
					}
					catch (OperationCanceledException)
					{
						// We don't care about these.
					}
				},
				cancellationToken,
				TaskCreationOptions.LongRunning,
				TaskScheduler.Current).Unwrap();
		}

		private TimeSpan ExecuteAction(Action action)
		{
			var currentTime = m_dateTime.Now;

			action();

			return m_dateTime.Now - currentTime;
		}

		private Task ExecuteActionAndDelayAsync(CancellationToken cancellationToken)
		{
			var executionTime = ExecuteAction(m_action);
			return ExecuteRequiredDelayAsync(executionTime, cancellationToken);
		}

		private Task ExecuteRequiredDelayAsync(TimeSpan executionTime, CancellationToken cancellationToken)
		{
			var requiredLoopDelay = CalculateRequiredLoopDelay(executionTime);
			return m_taskDelay.Delay(requiredLoopDelay, cancellationToken);
		}

		private static bool IsTaskRunning(Task actionTask)
		{
			// Any task that has not completed counts as running.
			return actionTask != null && !actionTask.IsCompleted;
		}

		private void StartActionTask()
		{
			if (m_action == null)
			{
				throw new InvalidOperationException("Unable to start action repeater as action to be repeated is null.");
			}

			// A second Start while the loop runs is ignored. After Stop the task has completed, so
			// a new token source and loop are created.
			if (IsTaskRunning(m_actionTask))
			{
				return;
			}

			m_cancellationTokenSource = new CancellationTokenSource();
			m_cancellationToken = m_cancellationTokenSource.Token;
			m_actionTask = CreateActionTaskAsync(m_cancellationToken);
		}

		private void TryStopRepeatTask()
		{
			m_cancellationTokenSource?.Cancel();
			// Blocks the caller until the loop exits, which happens once the current action and
			// delay observe cancellation.
			m_actionTask?.GetAwaiter().GetResult();
			m_actionTask?.Dispose();
		}

		private static double ValidateRepeatRateHz(double rateHz)
		{
			// A zero rate or one above 100 Hz falls back to 1 Hz, so both 0 and 250 give a 1000 ms
			// period.
			if (rateHz.IsZero() || rateHz.IsGreaterThan(MAX_REPEAT_RATE_HZ))
			{
				return DEFAULT_REPEAT_RATE_HZ;
			}

			return rateHz;
		}
	}
}
