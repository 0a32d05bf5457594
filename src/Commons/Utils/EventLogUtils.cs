using System;
using System.Diagnostics;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Utils
{
    /// <summary>
    /// Writes entries to the Windows event log, registering the source when missing.
    /// </summary>
    public static class EventLogUtils
    {
        private const string ClientSource = "TouchpointAnalyticsClient";

        public static void WriteEntryInEvents(string message, EventLogEntryType type, WindowsEventCodes code)
        {
            WriteEntryInEvents(message, type, code, ClientSource, type);
        }

        /// <summary>
        /// Writes under the provider's name as source, with the less severe of type and maximumType.
        /// </summary>
        public static void WriteEntryInEvents(string message, EventLogEntryType type, WindowsEventCodes code, string providerName, EventLogEntryType maximumType)
        {
            if (!EventLog.SourceExists(providerName))
                EventLog.CreateEventSource(providerName, "Application");
            EventLog.WriteEntry(providerName, message, (EventLogEntryType)Math.Max((int)type, (int)maximumType), (int)code);
        }
    }
}
