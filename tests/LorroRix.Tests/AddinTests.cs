/*
 * Runs the Excel add-in's code against an in-memory Excel application. Two tests start a
 * LocalWebApi on a free loopback port that answers chosen GET paths with JSON and all other paths
 * with 404. The cars test sends a server answer through ServiceApiProxy and ServiceCars into a
 * sheet table. The licence test saves a config pointing at the listener, runs AutoOpen and reads
 * the ribbon's visibility callbacks. The third test needs no server: it checks that
 * ModelWrapperBase keys nested members by their dotted path.
 */
using System.Net;
using System.Text;
using Atom.Office.AddIn.MvpMessage;
using Atom.Office.AddIn.Utils;
using Atom.Office.AddIn.Utils.ExcelHelpers;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using LorroRix.Addin;
using LorroRix.Addin.DataManager;
using LorroRix.Addin.Services;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace LorroRix.Tests;

/// <summary>
/// The Excel add-in (LorroRix.Addin) over the Excel stand-in, its Web API answered by a local HttpListener on
/// this machine.
/// </summary>
public class AddinTests
{
    private static readonly NLog.ILogger Log = NLog.LogManager.GetLogger("AddinTests");

    [Fact]
    public void CarsService_WritesTheCarsItReads_AndAnEmptyAnswerEmptiesTheTable()
    {
        // The lambda below captures this local and reads it on every request, so reassigning it to
        // "[]" later changes what the second SetCarsInExcel call gets.
        var answer = "[{\"Id\":7,\"CarNumber\":\"12\",\"TeamName\":\"Alpha\",\"EventId\":3},{\"Id\":8,\"CarNumber\":\"44\",\"TeamName\":\"Beta\",\"EventId\":3}]";
        // The listener lower-cases the path before the lambda sees it. Only a path ending "/cars"
        // gets JSON; every other path gets a 404.
        using var api = new LocalWebApi(path => path.EndsWith("/cars") ? answer : null);
        var proxy = new ServiceApiProxy(Log, MvpMsgManager.Instance);
        // The proxy sends its calls to the port that TestPorts.Free picked for the listener.
        proxy.SetPort(api.Port);
        var cars = new ServiceCars(Log, new CarDataManager(), proxy);
        var app = new Excel.Application();
        app.Workbooks.Add();
        using var ctx = app.GetCurrentContext();

        cars.SetCarsInExcel(ctx, "ID1", 3, ["CarNumber", "TeamName"], dataFromServer: true);
        // Cells reads the table row by row: the header row first, then one row per car in the
        // answer's order, so two cars give six cells.
        Assert.Equal(["CarNumber", "TeamName", "12", "Alpha", "44", "Beta"], Cells(ctx.Worksheet.FindTableByItemId("ID1")));

        // An empty list from the server replaces the rows: the table keeps its header and one blank row.
        answer = "[]";
        cars.SetCarsInExcel(ctx, "ID1", 3, ["CarNumber", "TeamName"], dataFromServer: true);
        Assert.Equal(["CarNumber", "TeamName", null, null], Cells(ctx.Worksheet.FindTableByItemId("ID1")));
    }

    [Fact]
    public void AutoOpen_StarterLicenceIsRefused_OnlyTheLicenceMenuShows()
    {
        // The add-in's settings and logs go under a temporary local data folder; its port setting
        // points at the local Web API, which answers licence level 0 (starter).
        using var api = new LocalWebApi(path => path.EndsWith("/license") ? "0" : null);
        // This must be set before GetAppLocalPath and SaveConfig run, so that the config is
        // written under this fresh temporary directory.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
        Directory.CreateDirectory(LorroRix.Addin.Utils.PathHelper.GetAppLocalPath());
        new LorroRixAddinConfig { PortNumber = api.Port }.SaveConfig();
        ((Excel.Application)ExcelDnaUtil.Application).Workbooks.Add();

        var addIn = new LorroRixAddinController();
        addIn.AutoOpen();
        // The ribbon controller is resolved only after AutoOpen has run.
        var ribbon = SimpleDependencyInjection.Instance.ServiceProvider.GetRequiredService<LorroRixRibbonController>();

        Assert.True(addIn.IsValidLicense.IsFailure);
        Assert.True(ribbon.GetVisible(new Control("LicenseMenu")));
        // The label text must match exactly, so the starter-level refusal shows as this message.
        Assert.Equal("Starter license is not allowed to access the addin.", ribbon.LabelControlGetLabel(new Control("lbLicenseErr")));
        Assert.False(ribbon.GetVisible(new Control("CarsMenu")));
        Assert.False(ribbon.GetVisible(new Control("ConfigMenu")));
    }

    [Fact]
    public void ModelWrapper_KeysNestedMembersByTheirFullPath()
    {
        // Both members end in Team.Name. Keying by the full path from Entry keeps the one under
        // Car apart from the one under Driver.
        var mapping = new ModelWrapperBase<Entry>().PropertiesMapping;
        var entry = new Entry { Car = new() { Team = new() { Name = "Alpha" } }, Driver = new() { Team = new() { Name = "Beta" } } };

        Assert.Equal("Alpha", mapping["Car.Team.Name"].getValue(entry));
        Assert.Equal("Beta", mapping["Driver.Team.Name"].getValue(entry));
    }

    [System.Runtime.Serialization.DataContract] public class Team { [System.Runtime.Serialization.DataMember] public string Name { get; set; } }
    [System.Runtime.Serialization.DataContract] public class Member { [System.Runtime.Serialization.DataMember] public Team Team { get; set; } }
    [System.Runtime.Serialization.DataContract] public class Entry
    {
        [System.Runtime.Serialization.DataMember] public Member Car { get; set; }
        [System.Runtime.Serialization.DataMember] public Member Driver { get; set; }
    }

    /// <summary>
    /// Value of a multi-cell range is a 1-based object[,]. Cast walks it row by row, so a header
    /// and one row of two columns give header1, header2, cell1, cell2.
    /// </summary>
    private static object[] Cells(Excel.ListObject table) => ((Array)table.Range.Value).Cast<object>().ToArray();

    /// <summary>
    /// Each ribbon callback gets one of these, and only its Id names the control being asked about.
    /// </summary>
    private sealed record Control(string Id) : IRibbonControl;

    /// <summary>Answers GET requests on 127.0.0.1 with the JSON the function gives for the path (404 for null).</summary>
    private sealed class LocalWebApi : IDisposable
    {
        private readonly HttpListener _listener = new();

        public LocalWebApi(Func<string, string> answer)
        {
            Port = TestPorts.Free();
            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            _listener.Prefixes.Add($"http://localhost:{Port}/");
            _listener.Start();
            // Requests are served one at a time on a background task until Dispose closes the
            // listener and IsListening turns false.
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    var ctx = await _listener.GetContextAsync();
                    var json = answer(ctx.Request.Url.AbsolutePath.ToLowerInvariant());
                    // A null answer gives 404 with an empty body. The JSON content type is still
                    // set.
                    ctx.Response.StatusCode = json == null ? 404 : 200;
                    ctx.Response.ContentType = "application/json";
                    var body = Encoding.UTF8.GetBytes(json ?? "");
                    await ctx.Response.OutputStream.WriteAsync(body);
                    ctx.Response.Close();
                }
            });
        }

        public int Port { get; }
        public void Dispose() => _listener.Close();
    }
}
