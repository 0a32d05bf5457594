// Stand-in for WMI (System.Management) off Windows, with only the members that ProviderDataQuery calls.
// "SELECT * FROM <Class>" returns the rows of wmi/<Class>.json beside the program; no file, it throws.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            var className = queryString.Substring(queryString.LastIndexOf(' ') + 1);
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wmi", className + ".json");
            return JsonConvert.DeserializeObject<ManagementObjectCollection>(File.ReadAllText(path));
        }
    }

    public class ManagementObjectCollection : List<ManagementBaseObject>
    {
    }

    /// <summary>
    /// One row: its properties by name.
    /// </summary>
    public class ManagementBaseObject : Dictionary<string, object>
    {
    }

    public static class ManagementDateTimeConverter
    {
        /// <summary>
        /// A CIM datetime "yyyyMMddHHmmss.ffffff+UUU" (UUU: minutes from UTC) as local time.
        /// </summary>
        public static DateTime ToDateTime(string dmtfDate)
        {
            var time = DateTime.ParseExact(dmtfDate.Substring(0, 21), "yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture);
            return new DateTimeOffset(time, TimeSpan.FromMinutes(int.Parse(dmtfDate.Substring(21)))).LocalDateTime;
        }
    }
}
