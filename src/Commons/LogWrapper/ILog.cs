/*
 * Logging surface the code uses: info and warnings with an exception, errors with a message only.
 */
namespace IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper
{
    using System;

    public interface ILog
    {
        void Info(object message, Exception exception);
        void Warn(object message, Exception exception);
        void Error(object message);
    }
}
