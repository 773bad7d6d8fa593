/*
 * Exercises the lap report readers (Wtx, Atlas, Motec, session resume, Excel, Pi Toolbox) against
 * small files written into a temporary folder, then checks the columns of each read result. Read
 * points a reader at a file, optionally writes that file from text lines, turns off single-lap
 * mode and reads it. Xlsx builds a one-sheet workbook through OpenXmlHelper. Column finds a header
 * in the first row of the result data and returns that column's values from the rows below it.
 * xUnit creates a new class instance for each test, so every test gets its own folder, which
 * Dispose deletes recursively.
 */
using Atom.IO.LapReportFiles;
using Atom.IO.OfficeFiles;
using Xunit;

namespace LorroRix.Tests;

public class LapReportFilesTests : IDisposable
{
    /// <summary>
    /// Created in the field initializer, so each test instance has a fresh, uniquely named
    /// directory.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("lapreport").FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    /// <summary>
    /// With no lines, nothing is written and the file must already exist, as in the Wtx test where
    /// Write produced it. SingleLap is set to false so that every lap is read. The single.csv case,
    /// read without this setting, keeps only lap 2.
    /// </summary>
    private LapReportReadResult Read(IFileLapReport report, string name, params string[] lines)
    {
        report.FilePath = Path.Combine(_folder, name);
        if (lines.Length > 0)
            File.WriteAllLines(report.FilePath, lines);
        report.SingleLap = false;
        return report.Read();
    }

    /// <summary>Writes an .xlsx whose first sheet holds the given rows ("" = no cell).</summary>
    private string Xlsx(params string[][] rows)
    {
        // Every call writes to the same report.xlsx path, so a second call in one test overwrites
        // the first workbook.
        var path = Path.Combine(_folder, "report.xlsx");
        var xl = new OpenXmlHelper();
        xl.CreateExcelDocument(path, true);
        var sheet = xl.AddSheetToExcelDoc("Laps");
        for (int r = 0; r < rows.Length; r++)
            for (int c = 0; c < rows[r].Length; c++)
            {
                if (rows[r][c] == "") continue;
                // Sheet rows and columns are 1-based, hence the +1. For example, rows[0][3]
                // becomes the cell at column 4, row 1, which is D1.
                var cell = xl.InsertCellInWorksheet((uint)c + 1, (uint)r + 1, sheet);
                // Text that parses as an invariant-culture number is stored as a numeric cell
                // value, and anything else goes to the shared string table. For example, "90.5"
                // becomes numeric and "INFO" becomes a shared string.
                if (double.TryParse(rows[r][c], System.Globalization.CultureInfo.InvariantCulture, out _))
                    cell.CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(rows[r][c]);
                else
                    xl.InsertSharedStringItem(rows[r][c], cell);
            }
        // The shared string table is flushed before the save, and the document is closed before
        // its path is handed to a reader.
        xl.FlushSharedStringTable();
        xl.SaveDocument();
        xl.CloseDocument();
        return path;
    }

    /// <summary>
    /// The assert message lists the headers that are present when the name is missing. Values are
    /// compared as boxed objects, so the expected type matters: 1 (int) and 1.0 (double) are not
    /// equal.
    /// </summary>
    private static object?[] Column(LapReportReadResult res, string header)
    {
        var data = res.Data.ToList();
        int i = Array.IndexOf(data[0], header);
        Assert.True(i >= 0, $"no column {header} in {string.Join("|", data[0])}");
        return data.Skip(1).Select(r => r[i]).ToArray();
    }

    [Fact]
    public void OpenXml_KeepsCellsAndColumnsInTheOrderExcelNeeds()
    {
        var xl = new OpenXmlHelper();
        xl.CreateExcelDocument(Path.Combine(_folder, "order.xlsx"), true);
        var sheet = xl.AddSheetToExcelDoc("Laps");
        // Inserted as AA1 (column 27) and then B1 (column 2). The assert checks that the row holds
        // them by column number, B1 first. A text sort would put AA1 before B1.
        xl.InsertCellInWorksheet(27, 1, sheet);
        xl.InsertCellInWorksheet(2, 1, sheet);
        Assert.Equal(["B1", "AA1"], xl.GetCells(xl.GetRows(sheet).Single()).Select(c => c.CellReference!.Value));
        xl.CloseDocument();

        // A sheet without column widths gets them before its data.
        var worksheet = new DocumentFormat.OpenXml.Spreadsheet.Worksheet(new DocumentFormat.OpenXml.Spreadsheet.SheetData());
        // The worksheet holds only SheetData. After SetColumnsWidth, the Columns element must be
        // its first child, ahead of SheetData.
        xl.SetColumnsWidth([12], worksheet);
        Assert.IsType<DocumentFormat.OpenXml.Spreadsheet.Columns>(worksheet.FirstChild);
    }

    [Fact]
    public void Wtx_ExportedFile_ReadsBackItsLaps()
    {
        // Write produces the file, so the Read below passes no lines and reopens it.
        var wtx = new FileLapReportWtx { FilePath = Path.Combine(_folder, "export.csv") };
        // Laid out as ServiceExportTiming writes it: 3 header rows, then "name_suffix" columns.
        Assert.True(wtx.Write(
            [["Circuit", "Session"], ["Spa", "Race"], []],
            [["tracklap_INFO", "laptime_INFO", "Speed_MAX"], [1.0, 90.5, 250.0], [2.0, "NoRx", 251.0]]));

        var res = Read(new FileLapReportWtx(), "export.csv");

        Assert.False(res.ErrorChannelHeaderDetected, res.ToString());
        Assert.Equal([1.0, 2.0], Column(res, "tracklap_INFO"));
        // The "NoRx" value written for lap 2 comes back as null, while the numeric values read
        // back as doubles.
        Assert.Equal([90.5, null], Column(res, "laptime_INFO"));
    }

    [Fact]
    public void Atlas_NamesMarkerAndTimeColumnsFromSecondHeaderLine()
    {
        var res = Read(new FileLapReportAtlas(), "atlas.csv",
            "cnt_lap_abs;cnt_outing (-);;;vCar",
            "INFO;INFO;Lap;Lap Time;MAX",
            "1;1;Out Lap;1:50.500;250",
            "2;1;;1:40.000;260");

        // Columns 3 and 4 have empty names on the first header line, so their names come from the
        // second line, with "(0)" appended. The lap time text "1:50.500" is parsed into 110.5
        // seconds.
        Assert.Equal(["Out Lap", null], Column(res, "Lap_Lap(0)"));
        Assert.Equal([TimeSpan.FromSeconds(110.5), TimeSpan.FromSeconds(100)], Column(res, "Lap Time_Lap Time(0)"));
        Assert.Equal([250.0, 260.0], Column(res, "vCar_MAX"));
    }

    [Fact]
    public void Base_SingleLapBeforeTrailingBlankLine_AndRepeatedHeaderWithNumericIndex()
    {
        var single = new FileLapReportWtx { FilePath = Path.Combine(_folder, "single.csv") };
        // The file ends with an empty line, and SingleLap is left unset, so only the last lap, 2,
        // comes back.
        File.WriteAllLines(single.FilePath, ["tracklap;laptime", "INFO;INFO", "1;90.5", "2;91", ""]);
        Assert.Equal([2.0], Column(single.Read(), "tracklap_INFO"));

        var res = Read(new FileLapReportWtx(), "repeated.csv",
            "tracklap;Speed", "INFO;2", "1;250", "tracklap;Speed", "INFO;2", "2;251");
        Assert.Equal([1.0, 2.0], Column(res, "tracklap_INFO"));
        Assert.Equal([250.0, 251.0], Column(res, "Speed_None001"));
    }

    [Fact]
    public void Motec_ComputesRunsAbsoluteLapsAndLapInRun()
    {
        var res = Read(new FileLapReportMotec(), "motec.csv",
            "\"Event Name\",\"Session Name\",\"Run Name\",\"Lap\",\"Laptime\",\"Speed\"",
            "\"\",\"\",\"\",\"\",\"\",\"Max\"",
            "\"Spa\",\"Race\",\"Run 1\",\"Out Lap\",\"1:50.500\",\"250,5\"",
            "\"Spa\",\"Race\",\"Run 1\",\"In Lap\",\"1:40.000\",\"260\"",
            "\"Spa\",\"Race\",\"Run 2\",\"Out Lap\",\"1:45.000\",\"255\"");

        // Absolute lap counts the rows 1, 2, 3. Run Name_End numbers the runs, moving from 1 to 2
        // when "Run 1" becomes "Run 2". Lap In Run restarts at 0 for each run. The comma decimal
        // "250,5" is read as 250.5.
        Assert.Equal([1, 2, 3], Column(res, "Absolute lap_End"));
        Assert.Equal([1, 1, 2], Column(res, "Run Name_End"));
        Assert.Equal([0, 1, 0], Column(res, "Lap In Run_End"));
        Assert.Equal([250.5, 260.0, 255.0], Column(res, "Speed_Max"));
    }

    [Fact]
    public void SessionResume_SkipsPreambleEmptiesNaNAndRepairsLapNumber()
    {
        // The three lines before the channel header are skipped. Lap number 5, between 1 and 3, is
        // read back as 2. "NaN" and empty cells come back as null.
        var res = Read(new FileLapReportSessionResume(), "resume.csv",
            "Session resume", "Driver;X", "Date;2024",
            "total_lap_rep;outing;lap;laptime;comments",
            "-;-;-;s;-",
            "1;1;1;90.5;",
            "5;1;2;NaN;pit",
            "3;1;3;92;");

        // A wrong lap number between two right ones is repaired, and the next lap is kept.
        Assert.Equal([1.0, 2.0, 3.0], Column(res, "total_lap_rep"));
        Assert.Equal([90.5, null, 92.0], Column(res, "laptime"));
        Assert.Equal([null, "pit", null], Column(res, "comments"));
    }

    [Fact]
    public void Excel_ReadsFirstSheetWithCallerLapNames()
    {
        var excel = new FileLapReportExcel();
        // Adding "Lap" to TrackLapNames lets the reader use that column as the lap column. The
        // empty third column of each row creates no cell.
        excel.TrackLapNames.Add("Lap");
        excel.FilePath = Xlsx(["Lap", "Time", "", "Speed"], ["INFO", "s", "", "MAX"], ["1", "90.5", "", "250"], ["2", "91", "", "251"]);
        excel.SingleLap = false;

        var res = excel.Read();

        Assert.Equal([1.0, 2.0], Column(res, "Lap_INFO(0)"));
        Assert.Equal([250.0, 251.0], Column(res, "Speed_MAX(0)"));
    }

    [Fact]
    public void PiToolbox_PrefixesEveryLapWithItsOutingAndAbsoluteLap()
    {
        var pi = new FileLapReportPiToolbox
        {
            FilePath = Xlsx(["", "", "Speed"], ["Lap", "Lap time (sec)", "Max"],
                ["Outing", "1"], ["1", "90.5", "250"], ["Outing", "2"], ["1", "91", "251"]),
            SingleLap = false,
        };

        var res = pi.Read();

        Assert.Equal([1, 2], Column(res, "Absolute lap"));
        Assert.Equal([1.0, 2.0], Column(res, "Outing"));
        Assert.Equal([90.5, 91.0], Column(res, "Lap time (sec)"));
        Assert.Equal([250.0, 251.0], Column(res, "Speed_Max"));
    }

    [Fact]
    public void Malformed_NoLapColumn_ReportsHeaderError_WrongExtensionThrows()
    {
        // Without a lap column among speed and rpm, the result flags a header error with this
        // message. A .txt extension instead makes Read throw an ApplicationException.
        var res = Read(new FileLapReportWtx(), "bad.csv", "speed;rpm", "MAX;MAX", "250;9000");

        Assert.True(res.ErrorChannelHeaderDetected);
        Assert.Contains("No header columns found in file.", res.ReportMessages);
        Assert.Throws<ApplicationException>(() => Read(new FileLapReportWtx(), "bad.txt", "x"));
    }
}
