/*
 * Runs one collection of the system driver provider against its state file, with the program as
 * the collector. Each reported data class goes to stdout as one JSON line and log output goes to
 * stderr. The exit code is 0 on success and 1 when the collection throws.
 */
using System;
using System.Diagnostics;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects.Attributes;
using IXVEVO.TouchpointAnalyticsClient.Commons.Utils;
using IXVEVO.TouchpointAnalyticsClient.Providers.SystemDriver;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using Newtonsoft.Json;

namespace IXVEVO.TouchpointAnalyticsClient
{
    /// <summary>
    /// Runs the system driver provider once and prints each collected data class as one JSON line.
    /// </summary>
    public class Program : IDataClassCollector
    {
        public static int Main()
        {
            // Log4net writes to stderr so that stdout carries only the JSON lines.
            BasicConfigurator.Configure(new ConsoleAppender { Target = ConsoleAppender.ConsoleError, Layout = new SimpleLayout() });
            var provider = new SystemDriverProvider();
            try
            {
                provider.CollectNewDataClasses(new ProviderStateFile(provider.DataClassType), new Program());
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                // The single-type overload passes Error as its own maximum, so the entry stays an
                // Error.
                EventLogUtils.WriteEntryInEvents(ex.ToString(), EventLogEntryType.Error, provider.DefaultErrorCode);
                return 1;
            }
        }

        public void Collect(DataClass dataClass)
        {
            // Data holds only the numbered JsonProperty members, because DataClass opts in to
            // serialization.
            Console.WriteLine(JsonConvert.SerializeObject(new { Key = DataClassKeyAttribute.Of(dataClass.GetType()), dataClass.ClassVersion, Data = dataClass }));
        }
    }
}
