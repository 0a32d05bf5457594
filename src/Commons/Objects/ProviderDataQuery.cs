using System;
using System.Collections;
using System.Management;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    /// <summary>
    /// Runs a WMI query on construction and reads its rows one at a time.
    /// </summary>
    public class ProviderDataQuery
    {
        private readonly IEnumerator rows;

        public ProviderDataQuery(string wql)
        {
            rows = new ManagementObjectSearcher(wql).Get().GetEnumerator();
        }

        public bool MoveNext()
        {
            return rows.MoveNext();
        }

        public string ReadString(string name)
        {
            return ((ManagementBaseObject)rows.Current)[name]?.ToString();
        }

        /// <summary>
        /// The CIM datetime as a local DateTime, or default(DateTime) when it is empty.
        /// </summary>
        public DateTime ReadDateTime(string name)
        {
            var value = ReadString(name);
            return string.IsNullOrEmpty(value) ? default(DateTime) : ManagementDateTimeConverter.ToDateTime(value);
        }
    }
}
