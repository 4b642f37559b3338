namespace EVTADOR.Logging.log4net
{
    using System;

    using global::log4net;

    /// <summary>
    ///     Adapter that wraps <see cref="ILog" /> log4net logger. 
    ///     Log4net logger does not implement ILog, therefore we had to write this wrapper class 
    ///     so it can be injected
    /// </summary>
    public class Log4NetAdapter : EVTADOR.Logging.ILog
    {
        /// <summary>Internal log4net logger</summary>
        private readonly ILog m_logger;

        /// <summary>Initializes a new instance of the Log4NetAdapter class</summary>
        /// <param name="logger">log4net logger that is being wrapped by this class</param>
        public Log4NetAdapter(ILog logger)
        {
            // Every member of this adapter forwards to this logger, so whatever is passed here
            // decides all level checks and output. ILog here refers to the log4net interface, not
            // the application interface this class implements.
            this.m_logger = logger;
        }

        /// <summary>Gets a value indicating whether is enabled for the DEBUG level.</summary>
        public bool IsDebugEnabled => this.m_logger.IsDebugEnabled;

        /// <summary>Gets a value indicating whether is enabled for the ERROR level.</summary>
        public bool IsErrorEnabled => this.m_logger.IsErrorEnabled;

        /// <summary>Gets a value indicating whether is enabled for the FATAL level.</summary>
        public bool IsFatalEnabled => this.m_logger.IsFatalEnabled;

        /// <summary>Gets a value indicating whether is enabled for the INFO level.</summary>
        public bool IsInfoEnabled => this.m_logger.IsInfoEnabled;

        /// <summary>Gets a value indicating whether is enabled for the WARN level.</summary>
        public bool IsWarnEnabled => this.m_logger.IsWarnEnabled;

        /// <summary>Method: LOGS MESSAGE WITH DEBUG LOG LEVEL</summary>
        /// <param name="message">message object to log</param>
        public void Debug(object message)
        {
            // The message object is passed on unchanged, so log4net decides how it is rendered and
            // whether the DEBUG level filters it out.
            this.m_logger.Debug(message);
        }

        /// <summary> Method: LOGS AN EXCEPTION WITH DEBUG LOG LEVEL</summary>
        /// <param name="message">message object to log </param>
        /// <param name="ex">exception to log</param>
        public void Debug(object message, Exception ex)
        {
            // The exception goes to log4net separately from the message, so the configured layout
            // controls how it is printed, stack trace included.
            this.m_logger.Debug(message, ex);
        }

        /// <summary>Method: LOGS MESSAGE WITH WARN LOG LEVEL</summary>
        /// <param name="message">message object to log</param>
        public void Warn(object message)
        {
            // No level check is done here. Callers that build costly messages can test
            // IsWarnEnabled first.
            this.m_logger.Warn(message);
        }

        /// <summary> Method: LOGS AN EXCEPTION WITH WARN LOG LEVEL</summary>
        /// <param name="message">message object to log </param>
        /// <param name="ex">exception to log</param>
        public void Warn(object message, Exception ex)
        {
            // Keep the argument order as message then exception, which matches the log4net
            // overload.
            this.m_logger.Warn(message, ex);
        }

        /// <summary>Method: LOGS MESSAGE WITH ERROR LOG LEVEL</summary>
        /// <param name="message">message object to log</param>
        public void Error(object message)
        {
            // Forwarded without any level check, so filtering happens only in the log4net
            // configuration.
            this.m_logger.Error(message);
        }

        /// <summary> Method: LOGS AN EXCEPTION WITH ERROR LOG LEVEL</summary>
        /// <param name="message">message object to log </param>
        /// <param name="ex">exception to log</param>
        public void Error(object message, Exception ex)
        {
            // Keeps the exception as its own argument instead of folding it into the message text.
            this.m_logger.Error(message, ex);
        }

        /// <summary>Method: LOGS MESSAGE WITH FATAL LOG LEVEL</summary>
        /// <param name="message">message object to log</param>
        public void Fatal(object message)
        {
            // FATAL is the highest of the five levels exposed here. Whether it is written still
            // depends only on the log4net configuration.
            this.m_logger.Fatal(message);
        }

        /// <summary> Method: LOGS AN EXCEPTION WITH FATAL LOG LEVEL</summary>
        /// <param name="message">message object to log </param>
        /// <param name="ex">exception to log</param>
        public void Fatal(object message, Exception ex)
        {
            // Same forwarding as the single-argument overload, with the exception added.
            this.m_logger.Fatal(message, ex);
        }

        /// <summary>Method: LOGS MESSAGE WITH INFO LOG LEVEL</summary>
        /// <param name="message">message object to log</param>
        public void Info(object message)
        {
            // Passed through unchanged. This adapter adds no formatting of its own.
            this.m_logger.Info(message);
        }

        /// <summary> Method: LOGS AN EXCEPTION WITH INFO LOG LEVEL</summary>
        /// <param name="message">message object to log </param>
        /// <param name="ex">exception to log</param>
        public void Info(object message, Exception ex)
        {
            // The exception is forwarded as a separate argument.
            this.m_logger.Info(message, ex);
        }
    }
}
