namespace IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces
{
    /// <summary>
    /// An item that can be detected, or found missing, by its ID.
    /// </summary>
    public interface IDetectable
    {
        string ID { get; }

        string Detected { get; set; }
    }
}
