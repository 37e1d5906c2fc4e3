using System;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper
{
    /// <summary>
    /// A logger
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// Logs a debug message
        /// </summary>
        void Debug(object message);

        /// <summary>
        /// Logs an information
        /// </summary>
        void Info(object message);

        /// <summary>
        /// Logs a warning
        /// </summary>
        void Warn(object message);

        /// <summary>
        /// Logs an error
        /// </summary>
        void Error(object message);

        /// <summary>
        /// Logs an error with its exception
        /// </summary>
        void Error(object message, Exception exception);
    }
}
