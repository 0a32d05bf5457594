namespace IXVEVO.TouchpointAnalyticsClient.Commons.Properties
{
    /// <summary>
    /// Constants shared by the client.
    /// </summary>
    public static class TouchpointAnalyticsClientConstants
    {
        /// <summary>
        /// The format of every reported and stored date, to the second.
        /// </summary>
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss";
    }
}
