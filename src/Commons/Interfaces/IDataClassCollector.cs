using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces
{
    /// <summary>
    /// Receives each data class that a provider reports.
    /// </summary>
    public interface IDataClassCollector
    {
        void Collect(DataClass dataClass);
    }
}
