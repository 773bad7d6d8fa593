// Does Excel's part for the LorroRix add-in: opens a blank workbook, loads the add-in (AutoOpen,
// which checks the licence and loads the ribbon), clicks the "Refresh Cars" menu, which reads the
// cars from the Web API and writes them as a table at A1, then prints the sheet's rows. Excel shows
// only the menus the licence allows: when the licence check refuses, the example prints the refusal
// the licence menu shows and clicks its Reload button (which asks the Web API again) instead.
// Usage: ExcelAddinExample [http://127.0.0.1:9000]  (the add-in calls localhost on the URL's port)
using Atom.Office.AddIn.Utils;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using LorroRix.Addin;
using LorroRix.Addin.Utils;
using Microsoft.Extensions.DependencyInjection;
using Excel = Microsoft.Office.Interop.Excel;

var url = new Uri(args.Length > 0 ? args[0] : "http://127.0.0.1:" + new LorroRixAddinConfig().PortNumber);
if (!url.IsLoopback) Console.WriteLine($"Note: the add-in calls localhost only; using port {url.Port} of {url}.");

// The add-in reads its port from its config file; the URL's port is written there if it differs.
var config = new LorroRixAddinConfig();
config.LoadConfig();
if (config.PortNumber != url.Port)
{
    Directory.CreateDirectory(PathHelper.GetAppLocalPath());
    config.PortNumber = url.Port;
    config.SaveConfig();
}

// Excel starts with a blank workbook, then loads the add-in.
var app = (Excel.Application)ExcelDnaUtil.Application;
app.Workbooks.Add();
var addIn = new LorroRixAddinController();
addIn.AutoOpen();
var ribbon = SimpleDependencyInjection.Instance.ServiceProvider.GetRequiredService<LorroRixRibbonController>();
Console.WriteLine("Licence: " + (addIn.IsValidLicense.IsSuccess ? "level " + addIn.IsValidLicense.Value : "refused"));

if (ribbon.GetVisible(new Control("CarsMenu")))
{
    ribbon.ButtonOnAction(new Control("btGetCars"));
}
else
{
    Console.WriteLine("Licence menu: " + ribbon.LabelControlGetLabel(new Control("lbLicenseErr")));
    ribbon.ButtonOnAction(new Control("btReloadMenu"));
    Console.WriteLine("After Reload: " + (addIn.IsValidLicense.IsSuccess ? "level " + addIn.IsValidLicense.Value : addIn.IsValidLicense.ErrorMsg));
}

var sheet = (Excel.Worksheet)app.ActiveSheet;
var used = sheet.UsedRange;
Console.WriteLine($"Sheet {sheet.Name}, {used.Address}:");
if (used.Value is object[,] cells)
    for (var r = 1; r <= cells.GetLength(0); r++)
        Console.WriteLine(string.Join(" | ", Enumerable.Range(1, cells.GetLength(1)).Select(c => cells[r, c])));
else
    Console.WriteLine(used.Value ?? "(empty)");
addIn.Dispose();

sealed record Control(string Id) : IRibbonControl;
