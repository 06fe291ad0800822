/*
 * Puts log4net behind ILog, so callers depend only on ILog's three calls and never on log4net's
 * own interface.
 */
namespace IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper
{
    using System;

    /// <summary>
    /// Hands the log calls on to log4net's logger of the given type.
    /// </summary>
    public static class LogManager
    {
        public static ILog GetLogger(Type type)
        {
            // Each call builds a new wrapper around log4net's logger, which log4net names after
            // the type's full name.
            return new Log(log4net.LogManager.GetLogger(type));
        }

        private class Log : ILog
        {
            private readonly log4net.ILog log;

            public Log(log4net.ILog log)
            {
                this.log = log;
            }

            public void Info(object message, Exception exception) => this.log.Info(message, exception);
            public void Warn(object message, Exception exception) => this.log.Warn(message, exception);
            public void Error(object message) => this.log.Error(message);
        }
    }
}
