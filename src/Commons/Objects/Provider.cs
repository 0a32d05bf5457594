using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.Utils;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    /// <summary>
    /// Collects one kind of data class, either in full or as the changes since the state file.
    /// </summary>
    public abstract class Provider
    {
        public abstract Type DataClassType { get; }

        public abstract string Name { get; }

        public abstract WindowsEventCodes DefaultErrorCode { get; }

        /// <summary>
        /// The collector that the delta path reports to.
        /// </summary>
        protected IDataClassCollector DataClassCollector { get; set; }

        public abstract void CollectNewDataClasses(ProviderStateFile providerStateFile, IDataClassCollector dataClassCollector);

        /// <summary>
        /// Reports only the data classes that are new or changed since the state, then the missing ones.
        /// </summary>
        protected void MergeAndCollectDataclasses<T>(List<T> currentDataClasses, ProviderStateFile providerStateFile) where T : DataClass, IDetectable
        {
            var previousDataClasses = providerStateFile.Read<T>();
            foreach (var dataClass in currentDataClasses.Where(current => !previousDataClasses.Contains(current)))
                DataClassCollector.Collect(dataClass);
            CollectMissingAndStoreCurrent(currentDataClasses, previousDataClasses, providerStateFile, DataClassCollector);
        }

        /// <summary>
        /// Reports every current data class, then the missing ones.
        /// </summary>
        protected void CollectCurrentAndMissingDataClasses<T>(List<T> currentDataClasses, ProviderStateFile providerStateFile, IDataClassCollector dataClassCollector) where T : DataClass, IDetectable
        {
            currentDataClasses.ForEach(dataClassCollector.Collect);
            CollectMissingAndStoreCurrent(currentDataClasses, providerStateFile.Read<T>(), providerStateFile, dataClassCollector);
        }

        /// <summary>
        /// Reports each stored data class whose ID is gone as "missing", then stores the current set.
        /// </summary>
        private static void CollectMissingAndStoreCurrent<T>(List<T> currentDataClasses, List<T> previousDataClasses, ProviderStateFile providerStateFile, IDataClassCollector dataClassCollector) where T : DataClass, IDetectable
        {
            foreach (var missing in previousDataClasses.Where(previous => currentDataClasses.All(current => current.ID != previous.ID)))
            {
                missing.Detected = "missing";
                missing.DateTime = DateTime.Now;
                dataClassCollector.Collect(missing);
            }
            providerStateFile.Write(currentDataClasses);
        }

        protected void LogWindowsEventInformation(string message, WindowsEventCodes code)
        {
            EventLogUtils.WriteEntryInEvents(message, EventLogEntryType.Information, code);
        }
    }
}
