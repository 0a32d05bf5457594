using System;
using IXVEVO.TouchpointAnalyticsClient.Commons.Json;
using Newtonsoft.Json;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    /// <summary>
    /// One collected item. Only the numbered properties are serialized.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class DataClass
    {
        public abstract string ClassVersion { get; }

        [JsonProperty("1")]
        [JsonConverter(typeof(TouchpointAnalyticsClientDateTimeConverter))]
        public abstract DateTime DateTime { get; set; }
    }
}
