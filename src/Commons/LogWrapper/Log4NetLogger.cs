/*
 * Adapts a log4net logger to the client's ILog by passing each Info and Warn call, with its
 * message and exception, straight through to it.
 */
using System;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper
{
    /// <summary>
    /// An ILog that writes through a log4net logger.
    /// </summary>
    public class Log4NetLogger : ILog
    {
        private readonly log4net.ILog log;

        public Log4NetLogger(log4net.ILog log)
        {
            this.log = log;
        }

        public void Info(object message)
        {
            log.Info(message);
        }

        public void Warn(object message, Exception exception)
        {
            log.Warn(message, exception);
        }
    }
}
