using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.Utils;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    /// <summary>
    /// Collects one kind of data class, in full or as the changes since the state file.
    /// </summary>
    public abstract class Provider
    {
        public abstract Type DataClassType { get; }

        public abstract string Name { get; }

        public abstract WindowsEventCodes DefaultErrorCode { get; }

        /// <summary>
        /// The collector of the delta path.
        /// </summary>
        protected IDataClassCollector DataClassCollector { get; set; }

        public abstract void CollectNewDataClasses(ProviderStateFile providerStateFile, IDataClassCollector dataClassCollector);

        /// <summary>
        /// Collects the new or changed data classes, then the missing ones.
        /// </summary>
        protected void MergeAndCollectDataclasses<T>(List<T> current, ProviderStateFile providerStateFile) where T : DataClass, IDetectable
        {
            var previous = providerStateFile.Read<T>();
            current.Where(dataClass => !previous.Contains(dataClass)).ToList().ForEach(DataClassCollector.Collect);
            CollectMissingAndStore(current, previous, providerStateFile, DataClassCollector);
        }

        /// <summary>
        /// Collects every current data class, then the missing ones.
        /// </summary>
        protected void CollectCurrentAndMissingDataClasses<T>(List<T> current, ProviderStateFile providerStateFile, IDataClassCollector dataClassCollector) where T : DataClass, IDetectable
        {
            current.ForEach(dataClassCollector.Collect);
            CollectMissingAndStore(current, providerStateFile.Read<T>(), providerStateFile, dataClassCollector);
        }

        /// <summary>
        /// Collects each stored data class whose ID is gone as "missing", then stores the current set.
        /// </summary>
        private static void CollectMissingAndStore<T>(List<T> current, List<T> previous, ProviderStateFile providerStateFile, IDataClassCollector dataClassCollector) where T : DataClass, IDetectable
        {
            foreach (var missing in previous.Where(stored => current.All(dataClass => dataClass.ID != stored.ID)))
            {
                missing.Detected = "missing";
                missing.DateTime = DateTime.Now;
                dataClassCollector.Collect(missing);
            }
            providerStateFile.Write(current);
        }

        protected void LogWindowsEventInformation(string message, WindowsEventCodes code)
        {
            EventLogUtils.WriteEntryInEvents(message, EventLogEntryType.Information, code);
        }
    }
}
