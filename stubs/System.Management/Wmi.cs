// Stand-in for WMI (System.Management) off Windows: only the members that ProviderDataQuery calls.
// "SELECT * FROM <Class>" returns the rows of wmi/<Class>.json beside the program; no file, it throws.
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json.Linq;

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
            return new ManagementObjectCollection(JArray.Parse(File.ReadAllText(path)));
        }
    }

    public class ManagementObjectCollection
    {
        private readonly JArray rows;

        internal ManagementObjectCollection(JArray rows)
        {
            this.rows = rows;
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(rows);
        }

        public class ManagementObjectEnumerator
        {
            private readonly JArray rows;
            private int index = -1;

            internal ManagementObjectEnumerator(JArray rows)
            {
                this.rows = rows;
            }

            public ManagementBaseObject Current
            {
                get { return new ManagementBaseObject((JObject)rows[index]); }
            }

            public bool MoveNext()
            {
                return ++index < rows.Count;
            }
        }
    }

    public class ManagementBaseObject
    {
        private readonly JObject row;

        internal ManagementBaseObject(JObject row)
        {
            this.row = row;
        }

        public object this[string propertyName]
        {
            get { return ((JValue)row[propertyName])?.Value; }
        }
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
