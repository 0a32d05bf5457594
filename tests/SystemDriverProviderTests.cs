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

/// <summary>
/// Runs SystemDriverProvider as the program does, on WMI rows written to wmi/ beside the tests.
/// </summary>
public class SystemDriverProviderTests : IDataClassCollector
{
    private static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;
    private static readonly string Assembly = Path.Combine(Base, "Newtonsoft.Json.dll");
    private readonly List<SystemDriverDataClass> collected = new List<SystemDriverDataClass>();
    private readonly ProviderStateFile state = new ProviderStateFile(typeof(SystemDriverDataClass));

    public SystemDriverProviderTests()
    {
        Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Base, "events"));
        foreach (var folder in new[] { "State", "events" })
            if (Directory.Exists(Path.Combine(Base, folder))) Directory.Delete(Path.Combine(Base, folder), true);
        Configure("false");
    }

    void IDataClassCollector.Collect(DataClass dataClass)
    {
        collected.Add((SystemDriverDataClass)dataClass);
    }

    private static void Configure(string collectDeltaOnly)
    {
        File.WriteAllText(Path.Combine(Base, "TouchpointAnalyticsClient.json"), "{\"providers\":{\"SystemDriver\":{\"collectDeltaOnly\":" + collectDeltaOnly + "}}}");
    }

    private static JObject Row(string name, string path, string installDate = null, string startMode = "Boot")
    {
        return new JObject { { "Name", name }, { "Description", name }, { "PathName", path }, { "InstallDate", installDate }, { "ServiceType", "Kernel Driver" }, { "StartMode", startMode } };
    }

    private static void Write(params JObject[] rows)
    {
        Directory.CreateDirectory(Path.Combine(Base, "wmi"));
        File.WriteAllText(Path.Combine(Base, "wmi", "Win32_SystemDriver.json"), new JArray(rows).ToString());
    }

    private List<SystemDriverDataClass> Run(params JObject[] rows)
    {
        if (rows.Length > 0) Write(rows);
        collected.Clear();
        new SystemDriverProvider().CollectNewDataClasses(state, this);
        return collected.ToList();
    }

    private static string Summary(IEnumerable<SystemDriverDataClass> drivers)
    {
        return string.Join(" ", drivers.Select(d => d.Name + ":" + d.Detected));
    }

    [Fact]
    public void FullCollectionReportsCurrentSetAndMissingDrivers()
    {
        Assert.Equal("a:detected b:detected", Summary(Run(Row("a", Assembly), Row("b", Assembly))));
        Assert.Equal("a:detected b:missing", Summary(Run(Row("a", Assembly))));
        Assert.Equal("a:detected", Summary(state.Read<SystemDriverDataClass>()));
    }

    [Fact]
    public void DeltaCollectionReportsOnlyChangedAndMissingDrivers()
    {
        Configure("true");
        Assert.Equal(3, Run(Row("a", Assembly), Row("b", Assembly), Row("c", Assembly)).Count);
        Assert.Equal("b:detected c:missing", Summary(Run(Row("a", Assembly), Row("b", Assembly, startMode: "Manual"))));
        Assert.Empty(Run(Row("a", Assembly), Row("b", Assembly, startMode: "Manual")));
        Assert.Equal("a:detected b:detected", Summary(state.Read<SystemDriverDataClass>()));
    }

    [Fact]
    public void VersionAndInstallDateComeFromTheFileOrWmi()
    {
        var info = FileVersionInfo.GetVersionInfo(Assembly);
        var version = info.FileMajorPart + "." + info.FileMinorPart + "." + info.FileBuildPart + "." + info.FilePrivatePart;
        var drivers = Run(Row("file", Assembly), Row("absent", Path.Combine(Base, "absent.sys")), Row("nt", "\\??\\" + Assembly), Row("wmi", Assembly, "20240115103000.000000+000"));

        Assert.Equal(new[] { version, "", version, version }, drivers.Select(d => d.Version));
        Assert.Equal(File.GetLastWriteTime(Assembly), drivers[0].InstallDate);
        Assert.Equal(DateTime.MinValue, drivers[1].InstallDate);
        Assert.Equal(new DateTimeOffset(2024, 1, 15, 10, 30, 0, TimeSpan.Zero).LocalDateTime, drivers[3].InstallDate);
    }

    [Fact]
    public void ReportUsesNumericNamesAndDateFormatAndSurvivesTheStateFile()
    {
        var driver = Run(Row("a", Assembly, "20240115103000.000000+000")).Single();
        var stdout = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        new Program().Collect(driver);
        Console.SetOut(stdout);

        var line = JObject.Parse(output.ToString());
        Assert.Equal("7.53", (string)line["Key"]);
        var data = (JObject)line["Data"];
        Assert.Equal(Enumerable.Range(1, 9).Select(i => i.ToString()), data.Properties().Select(p => p.Name).OrderBy(n => n));
        Assert.Equal(driver.InstallDate.Value.ToString("yyyy-MM-dd HH:mm:ss"), (string)data["4"]);
        Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", (string)data["1"]);
        Assert.Equal(driver, state.Read<SystemDriverDataClass>().Single());
    }

    [Fact]
    public void FailuresCollectNothingAndLeaveTheStateOrWriteAnEvent()
    {
        Run(Row("a", Assembly));
        var stored = File.ReadAllText(Path.Combine(Base, "State", "7.53.json"));
        Assert.Empty(Run(Row("a", Assembly), Row("bad", Assembly, "not a date")));
        File.Delete(Path.Combine(Base, "wmi", "Win32_SystemDriver.json"));
        Assert.Empty(Run());
        Assert.Equal(stored, File.ReadAllText(Path.Combine(Base, "State", "7.53.json")));

        Write(Row("a", Assembly));
        Configure("not json");
        Assert.Equal(1, Program.Main());

        var entries = new EventLog("Application").Entries.Cast<EventLogEntry>().Select(e => e.EntryType + " " + e.InstanceId).ToList();
        Assert.Contains(EventLogEntryType.Warning + " " + (int)WindowsEventCodes.ProviderWMIFailure, entries);
        Assert.Contains(EventLogEntryType.Error + " " + (int)WindowsEventCodes.SystemDriverProviderFailure, entries);
    }
}
