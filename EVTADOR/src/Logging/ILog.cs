/*
 * Logs messages at Debug, Info, Warn, Error and Fatal levels, each with a message-only overload
 * and a message-plus-exception overload, and exposes flags that report whether each level is
 * enabled.
 */
using System;

namespace EVTADOR.Logging
{
	public interface ILog
	{
		void Debug(object message);
		void Debug(object message, Exception ex);
		void Warn(object message);
		void Warn(object message, Exception ex);
		void Error(object message);
		void Error(object message, Exception ex);
		void Fatal(object message);
		void Fatal(object message, Exception ex);
		void Info(object message);
		void Info(object message, Exception ex);
		bool IsFatalEnabled { get; }
		bool IsErrorEnabled { get; }
		bool IsWarnEnabled { get; }
		bool IsDebugEnabled { get; }
		bool IsInfoEnabled { get; }
	}
}
