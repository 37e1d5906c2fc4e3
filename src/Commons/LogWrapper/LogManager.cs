using System;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper
{
    /// <summary>
    /// Hands out the loggers, which write through log4net
    /// </summary>
    public static class LogManager
    {
        /// <summary>
        /// Returns the logger of a type
        /// </summary>
        public static ILog GetLogger(Type type)
        {
            return new Log4NetLog(log4net.LogManager.GetLogger(type));
        }

        /// <summary>
        /// A logger that hands on to log4net
        /// </summary>
        private class Log4NetLog : ILog
        {
            private readonly log4net.ILog _log;

            public Log4NetLog(log4net.ILog log)
            {
                _log = log;
            }

            public void Debug(object message) => _log.Debug(message);

            public void Info(object message) => _log.Info(message);

            public void Warn(object message) => _log.Warn(message);

            public void Error(object message) => _log.Error(message);

            public void Error(object message, Exception exception) => _log.Error(message, exception);
        }
    }
}
