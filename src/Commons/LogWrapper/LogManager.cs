using System;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper
{
    /// <summary>
    /// Hands out loggers backed by log4net.
    /// </summary>
    public static class LogManager
    {
        public static ILog GetLogger(Type type)
        {
            return new Log4NetLogger(log4net.LogManager.GetLogger(type));
        }
    }
}
