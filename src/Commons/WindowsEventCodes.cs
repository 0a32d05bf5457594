namespace IXVEVO.TouchpointAnalyticsClient.Commons
{
    /// <summary>
    /// Event ids written to the Windows event log.
    /// </summary>
    public enum WindowsEventCodes
    {
        ProviderWMIFailure = 1001,
        ProviderPropertyFetchFailure = 1002,
        SystemDriverProviderFailure = 1003,
        SystemDriverInstallDateFailure = 1004
    }
}
