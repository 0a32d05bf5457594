/*
 * Runs SystemDriverProvider end to end. Each test writes WMI rows into
 * wmi/Win32_SystemDriver.json, sets collectDeltaOnly, runs the provider with this class as the
 * collector, and checks what was collected and stored. Run reuses one ProviderStateFile, so
 * consecutive Run calls act as consecutive program runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using IXVEVO.TouchpointAnalyticsClient;
using IXVEVO.TouchpointAnalyticsClient.Commons;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using IXVEVO.TouchpointAnalyticsClient.DataClasses.SystemDriver;
using IXVEVO.TouchpointAnalyticsClient.Providers.SystemDriver;
using Newtonsoft.Json.Linq;
using Xunit;
using static System.IO.Path;

/// <summary>
/// Runs SystemDriverProvider as the program does, on WMI rows written to wmi/ beside the tests.
/// </summary>
public class SystemDriverProviderTests : IDataClassCollector
{
    private static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;
    private static readonly string Dll = Combine(Base, "Newtonsoft.Json.dll");
    /// <summary>
    /// This is the path ProviderStateFile builds from the data class key. It is read raw to check
    /// that failed runs leave it unchanged.
    /// </summary>
    private static readonly string StatePath = Combine(Base, "State", "7.53.json");
    private readonly List<SystemDriverDataClass> collected = new List<SystemDriverDataClass>();
    private readonly ProviderStateFile state = new ProviderStateFile(typeof(SystemDriverDataClass));

    public SystemDriverProviderTests()
    {
        // Sends event log entries to the events folder, which the failure test reads back.
        Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Combine(Base, "events"));
        // xUnit builds a new instance per test, so each test starts with no stored drivers and
        // Read returns an empty list.
        foreach (var folder in new[] { "State", "events" })
            if (Directory.Exists(Combine(Base, folder))) Directory.Delete(Combine(Base, folder), true);
        // Every test defaults to full collection, and delta tests reconfigure before their first
        // Run.
        Configure("false");
    }

    void IDataClassCollector.Collect(DataClass dataClass)
    {
        collected.Add((SystemDriverDataClass)dataClass);
    }

    private static void Configure(string delta)
    {
        File.WriteAllText(Combine(Base, "TouchpointAnalyticsClient.json"), "{\"providers\":{\"SystemDriver\":{\"collectDeltaOnly\":" + delta + "}}}");
    }

    private static JObject Row(string name, string path = null, string installDate = null, string startMode = "Boot")
    {
        // By default the driver path is Newtonsoft.Json.dll, which exists and has a file version,
        // StartMode is Boot and InstallDate is null.
        return new JObject { { "Name", name }, { "Description", name }, { "ServiceType", "x" }, { "PathName", path ?? Dll }, { "InstallDate", installDate }, { "StartMode", startMode } };
    }

    private static void Write(params JObject[] rows)
    {
        Directory.CreateDirectory(Combine(Base, "wmi"));
        File.WriteAllText(Combine(Base, "wmi", "Win32_SystemDriver.json"), new JArray(rows).ToString());
    }

    private List<SystemDriverDataClass> Run(params JObject[] rows)
    {
        // With no rows, the previous WMI file is kept, or stays deleted.
        if (rows.Length > 0) Write(rows);
        collected.Clear();
        new SystemDriverProvider().CollectNewDataClasses(state, this);
        return collected.ToList();
    }

    private static string Names(IEnumerable<SystemDriverDataClass> drivers)
    {
        return string.Join(" ", drivers.Select(d => d.Name + ":" + d.Detected));
    }

    [Fact]
    public void FullCollectionReportsCurrentAndMissing()
    {
        Assert.Equal("a:detected b:detected", Names(Run(Row("a"), Row("b"))));
        // Here b is absent, so the stored b is reported again as missing, and only a is stored.
        Assert.Equal("a:detected b:missing", Names(Run(Row("a"))));
        Assert.Equal("a:detected", Names(state.Read<SystemDriverDataClass>()));
    }

    [Fact]
    public void DeltaCollectionReportsOnlyChangedAndMissing()
    {
        Configure("true");
        // With no state yet, all three rows are new and collected. The stored set then equals the
        // collected set under the data class's equality.
        Assert.Equal(3, Run(Row("a"), Row("b"), Row("c", Combine(Base, "wmi", "Win32_SystemDriver.json"))).Count);
        Assert.True(new HashSet<SystemDriverDataClass>(state.Read<SystemDriverDataClass>()).SetEquals(collected));
        // a is unchanged and skipped, b's changed StartMode makes it new, and c is gone, so it is
        // reported as missing.
        Assert.Equal("b:detected c:missing", Names(Run(Row("a"), Row("b", startMode: "Manual"))));
        Assert.Empty(Run(Row("a"), Row("b", startMode: "Manual")));
    }

    [Fact]
    public void VersionAndInstallDateComeFromFileOrWmi()
    {
        var version = FileVersionInfo.GetVersionInfo(Dll).FileVersion;
        var drivers = Run(Row("file"), Row("absent", Combine(Base, "absent.sys")), Row("nt", "\\??\\" + Dll), Row("wmi", null, "20240115103000.000000+000"));

        // The expected versions are the file's version, an empty string for the absent file, and
        // the same version for the \??\-prefixed path and for the null path that defaults to the
        // DLL.
        Assert.Equal(new[] { version, "", version, version }, drivers.Select(d => d.Version));
        Assert.Equal(File.GetLastWriteTime(Dll), drivers[0].InstallDate);
        Assert.Equal(DateTime.MinValue, drivers[1].InstallDate);
        // Offset +000 means the CIM string is read as UTC and then converted to local time.
        Assert.Equal(new DateTimeOffset(2024, 1, 15, 10, 30, 0, TimeSpan.Zero).LocalDateTime, drivers[3].InstallDate);
    }

    [Fact]
    public void ReportHasNumericNamesAndDateFormatAndSurvivesState()
    {
        var driver = Run(Row("a", null, "20240115103000.000000+000")).Single();
        var stdout = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        new Program().Collect(driver);
        Console.SetOut(stdout);

        var line = JObject.Parse(output.ToString());
        Assert.Equal("7.53", (string)line["Key"]);
        // Only the nine members named 1 through 9 appear in Data.
        Assert.Equal("123456789", string.Concat(line["Data"].Select(p => ((JProperty)p).Name).OrderBy(n => n)));
        Assert.Equal(driver.InstallDate.Value.ToString("yyyy-MM-dd HH:mm:ss"), (string)line["Data"]["4"]);
        Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", (string)line["Data"]["1"]);
        Assert.Equal(driver, state.Read<SystemDriverDataClass>().Single());
    }

    [Fact]
    public void FailuresCollectNothingAndWriteEvents()
    {
        Run(Row("a"));
        var stored = File.ReadAllText(StatePath);
        // A row with an unparseable install date makes the run collect nothing, not even a.
        Assert.Empty(Run(Row("a"), Row("bad", null, "not a date")));
        File.Delete(Combine(Base, "wmi", "Win32_SystemDriver.json"));
        // With the WMI file gone the query fails, nothing is collected, and the stored state stays
        // as it was.
        Assert.Empty(Run());
        Assert.Equal(stored, File.ReadAllText(StatePath));

        Write(Row("a"));
        Configure("not json");
        // Malformed settings make Main return 1 after it writes an Error event with the provider's
        // DefaultErrorCode.
        Assert.Equal(1, Program.Main());

        var events = new EventLog("Application").Entries.Cast<EventLogEntry>().Select(e => e.EntryType + " " + e.InstanceId);
        // The failed runs are expected to have left a Warning with the WMI failure code.
        Assert.Contains("Warning " + (int)WindowsEventCodes.ProviderWMIFailure, events);
        Assert.Contains("Error " + (int)WindowsEventCodes.SystemDriverProviderFailure, events);
    }
}
