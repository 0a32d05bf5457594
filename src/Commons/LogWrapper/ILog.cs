using System;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper
{
    /// <summary>
    /// The client's logger.
    /// </summary>
    public interface ILog
    {
        void Info(object message);

        void Warn(object message, Exception exception);
    }
}
