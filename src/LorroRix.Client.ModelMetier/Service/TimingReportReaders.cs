using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using LorroRix.ObjectData;
using LorroRix.StaticData;
using LorroRix.Client.ModelMetier.Service;

// The import of a timing report file (Al Kamel "analysis" CSV: one line per lap, ';' separated,
// a header line naming the columns): the file is read into rows of cells by column name, and each
// row is mapped to one lap of a car.

/// <summary>One row of a report file: its cells by column name (case ignored).</summary>
public class KeyValueList : Dictionary<string, string>
{
    public KeyValueList() : base(StringComparer.OrdinalIgnoreCase) { }

    public string Get(string column) => TryGetValue(column, out var v) && !string.IsNullOrWhiteSpace(v) ? v.Trim() : null;
}

/// <summary>Reads a ';' separated file whose first line names the columns.</summary>
internal sealed class CsvReportReader : ICodeSearch
{
    public IEnumerable<KeyValueList> ReadRows(string filePath)
    {
        var lines = File.ReadAllLines(filePath).Where(l => !string.IsNullOrWhiteSpace(l)).ToList();
        if (lines.Count == 0) yield break;
        var header = lines[0].Split(';').Select(h => h.Trim()).ToArray();
        foreach (var line in lines.Skip(1))
        {
            var cells = line.Split(';');
            var row = new KeyValueList();
            for (int i = 0; i < header.Length && i < cells.Length; i++)
                row[header[i]] = cells[i];
            yield return row;
        }
    }
}

/// <summary>Maps a row of an analysis file to a lap: times in milliseconds, laps from 1.</summary>
internal class TimingDataReader
{
    /// <summary>
    /// A row with no ELAPSED time ends its lap at the end of the car's previous lap (found in
    /// previousByCar) plus its own lap time. A lap ended in the pits ("B") is not used.
    /// </summary>
    public SessionStatistics MapToLine(KeyValueList row, Dictionary<string, SessionStatistics> previousByCar, Session session)
    {
        var line = new SessionStatistics
        {
            NumberCar = row.Get("NUMBER"),
            LapNumber = int.TryParse(row.Get("LAP_NUMBER"), out int lap) ? lap : 0,
            Laptime = ParseTime(row.Get("LAP_TIME")),
            IdDriver = long.TryParse(row.Get("DRIVER_NUMBER"), out long drv) ? drv : 0,
            PilotName = row.Get("DRIVER_NAME"),
            Category = row.Get("CLASS"),
            TeamName = row.Get("TEAM"),
        };
        line.DriverProviderId = $"{line.NumberCar}-{line.IdDriver}";
        line.CarProviderId = line.NumberCar;
        double elapsed = ParseTime(row.Get("ELAPSED"));
        line.TotalRaceTime = elapsed > 0 ? elapsed
            : line.NumberCar != null && previousByCar.TryGetValue(line.NumberCar, out var prev) ? prev.TotalRaceTime + line.Laptime : line.Laptime;
        bool inPit = string.Equals(row.Get("CROSSING_FINISH_LINE_IN_PIT"), "B", StringComparison.OrdinalIgnoreCase);
        double pitTime = ParseTime(row.Get("PIT_TIME"));
        line.IsUsed = !inPit && pitTime <= 0;
        line.TimeType = inPit ? TimeType.FLBox : TimeType.FL;
        for (int s = 1; s <= 10; s++)
        {
            double t = ParseTime(row.Get("S" + s));
            if (t > 0) line.IntermediatesTimes[TimeType.I1 + (s - 1)] = t;
        }
        double kph = double.TryParse(row.Get("TOP_SPEED") ?? row.Get("KPH"), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0;
        if (kph > 0) line.SpeedAcsTime[SpeedType.V1] = kph;
        if (inPit) line.InAndOutTimes[TimeType.IN] = new Sample { TimeIn = line.TotalRaceTime };
        if (pitTime > 0) line.InAndOutTimes[TimeType.OUT] = new Sample { TimeIn = line.TotalRaceTime - line.Laptime + pitTime, InOutTime = pitTime };
        return line;
    }

    /// <summary>"1:23.456", "1:02:03.4" or "83.456" in milliseconds; 0 when empty or unreadable.</summary>
    private static double ParseTime(string text)
    {
        if (string.IsNullOrEmpty(text)) return 0;
        double ms = 0;
        foreach (var part in text.Split(':'))
        {
            if (!double.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out var p)) return 0;
            ms = ms * 60 + p;
        }
        return ms * 1000;
    }
}

namespace LorroRix.Client.ModelMetier.Service
{
    /// <summary>One lap of a car read from a report file, as the import builds its times from it.</summary>
    public class SessionStatistics
    {
        public string NumberCar { get; set; }
        /// <summary>The lap number.</summary>
        public int LapNumber { get; set; }
        /// <summary>The lap time (ms).</summary>
        public double Laptime { get; set; }
        /// <summary>The race time at the end of the lap (ms).</summary>
        public double TotalRaceTime { get; set; }
        public long IdDriver { get; set; }
        public string PilotName { get; set; }
        /// <summary>Provider id of the driver.</summary>
        public string DriverProviderId { get; set; }
        /// <summary>Provider id of the car.</summary>
        public string CarProviderId { get; set; }
        public string Category { get; set; }
        public string TeamName { get; set; }
        public bool IsUsed { get; set; }
        public TimeType TimeType { get; set; }
        public Dictionary<TimeType, double> IntermediatesTimes { get; } = new Dictionary<TimeType, double>();
        public Dictionary<SpeedType, double> SpeedAcsTime { get; } = new Dictionary<SpeedType, double>();
        internal Dictionary<TimeType, Sample> InAndOutTimes { get; } = new Dictionary<TimeType, Sample>();
    }

    /// <summary>The reader and the row mapping of each kind of report file.</summary>
    internal static class ReaderFactory
    {
        public static ICodeSearch GetParser(TimingReportFileType fileType) => fileType == TimingReportFileType.AlkamelAnalysisCSV ? new CsvReportReader() : null;

        public static TimingDataReader GetFileMapping(TimingReportFileType fileType) => fileType == TimingReportFileType.AlkamelAnalysisCSV ? new TimingDataReader() : null;
    }

    public static class MVCMessagesName
    {
        public const string TiminsReportSave = nameof(TiminsReportSave);
    }
}
