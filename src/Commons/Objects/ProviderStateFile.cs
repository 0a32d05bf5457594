using System;
using System.Collections.Generic;
using System.IO;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects.Attributes;
using Newtonsoft.Json;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    /// <summary>
    /// The data classes of a provider's last run, as JSON in State/&lt;key&gt;.json beside the program.
    /// </summary>
    public class ProviderStateFile
    {
        private readonly string path;

        public ProviderStateFile(Type dataClassType)
        {
            path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "State", DataClassKeyAttribute.Of(dataClassType) + ".json");
        }

        /// <summary>
        /// The stored data classes, or an empty list when nothing is stored yet.
        /// </summary>
        public List<T> Read<T>()
        {
            return File.Exists(path) ? JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(path)) : new List<T>();
        }

        public void Write<T>(List<T> dataClasses)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(dataClasses));
        }
    }
}
