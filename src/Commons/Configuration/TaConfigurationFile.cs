using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Configuration
{
    /// <summary>
    /// The client's settings in TouchpointAnalyticsClient.json beside the program, read on each call.
    /// </summary>
    public class TaConfigurationFile
    {
        private static readonly TaConfigurationFile instance = new TaConfigurationFile();

        public static TaConfigurationFile Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The value at a dotted key such as "providers.SystemDriver.collectDeltaOnly", or null.
        /// </summary>
        public bool? ReadBool(string key)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TouchpointAnalyticsClient.json");
            return (bool?)JObject.Parse(File.ReadAllText(path)).SelectToken(key);
        }
    }
}
