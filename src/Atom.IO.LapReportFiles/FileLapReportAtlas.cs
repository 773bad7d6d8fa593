/*
 * Sets up a lap report reader for Atlas exports by registering the names of known columns and
 * statistic suffixes, then overrides two hooks of the base class. AddMissingNames repairs a
 * two-row header. It fills blank first-row cells from the second row for the lap marker and lap
 * time columns, stores their indexes in instance fields, and spreads each first-row group name
 * rightward over unnamed cells. ApplyCustomFilter uses those stored indexes on data rows, so it
 * only acts after AddMissingNames has found both columns.
 */
namespace Atom.IO.LapReportFiles
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Class used to treat Atlas LAP file
    /// </summary>
    /// <seealso cref="FileLapReportBase" />
    public class FileLapReportAtlas : FileLapReportBase
    {
        /// <summary>
        /// The index lap marker
        /// </summary>
        private int _indexLapMarker = -1;

        /// <summary>
        /// The index lap time
        /// </summary>
        private int _indexLapTime = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileLapReportAtlas"/> class.
        /// </summary>
        public FileLapReportAtlas()
            : base()
        {
            TrackLapNames.Add("cnt_lap_abs");

            TrackRunNames.Add("cnt_outing (-)");
            TrackLapMarkers.Add("Lap");
            TrackLapInRun.Add("cnt_lap (-)");

            TrackLapTimes.Add("Lap Time");

            SuffixList.Add("INFO");
            SuffixList.Add("MIN");
            SuffixList.Add("MAX");
            SuffixList.Add("AVG");
            SuffixList.Add("START");
            SuffixList.Add("END");
            SuffixList.Add("MED");
            SuffixList.Add("STDEV");
            SuffixList.Add("EOS");
            SuffixList.Add("MEAN");
        }

        /// <summary>
        /// Adds the missing names.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="maxNumColumn">The maximum number column.</param>
        protected override void AddMissingNames(ref List<object[]> data, int maxNumColumn)
        {
            // Needs at least two header rows. With fewer rows nothing is changed and both indexes
            // stay -1, which turns ApplyCustomFilter into a pass-through.
            if (data.Count > 1 && data[0].Length != 0)
            {
                // Known names are normalized by removing underscores and upper-casing, so
                // "lap_time" becomes "LAPTIME". Spaces are kept, so "lap time" matches "Lap Time"
                // but "LapTime" does not.
                var lapMarkers = TrackLapMarkers.Select(t => t.Replace("_", string.Empty).ToUpperInvariant()).ToList();
                var lapTimes = TrackLapTimes.Select(t => t.Replace("_", string.Empty).ToUpperInvariant()).ToList();

                for (var i = 0; i < data[0].Length; i++)
                {
                    if (data[0][i] == null)
                    {
                        var sRes = string.Empty;

                        if (data[1][i] != null && data[1][i] is string)
                        {
                            sRes = (string)data[1][i];
                            sRes = sRes.Replace("_", string.Empty);
                            sRes = sRes.ToUpperInvariant();

                            if (lapMarkers.Contains(sRes))
                            {
                                data[0][i] = data[1][i];
                                // If several columns match, the last one found decides the stored
                                // index.
                                _indexLapMarker = i;
                            }
                            else if (lapTimes.Contains(sRes))
                            {
                                data[0][i] = data[1][i];
                                _indexLapTime = i;
                            }
                        }
                    }
                }

                //We consider that the first line contains the suffixes and the second the label. then we rename each columns
                var currentValue = string.Empty;
                // The group name starts as the first string in row 0, read after the fill above.
                // Cell 0 is never rewritten because the loop starts at 1.
                var firstValue = data[0].FirstOrDefault(t => t != null && t is string);
                if (firstValue != null)
                {
                    currentValue = (string)firstValue;
                }

                // Example: row 0 ["Time", null, "Speed", null] with row 1 ["a","b","c","d"]
                // becomes ["Time","Time","Speed","Speed"]. A cell that is null in both rows stays
                // null and leaves the current group name unchanged.
                for (var i = 1; i < data[0].Length; i++)
                {
                    var nameInFirstLine = data[0][i] as string;
                    var nameInSecondLine = data[1][i] as string;

                    if (string.IsNullOrEmpty(nameInFirstLine)
                        && !string.IsNullOrEmpty(nameInSecondLine))
                    {
                        data[0][i] = currentValue;
                    }
                    else if (nameInFirstLine != null)
                    {
                        currentValue = nameInFirstLine;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the custom filter.
        /// </summary>
        /// <param name="tabLine">The tab line.</param>
        /// <param name="isHeader">Indicates whether the line is a header or not</param>
        /// <returns></returns>
        protected override object[] ApplyCustomFilter(object[] tabLine, bool isHeader)
        {
            // Works only on data rows, and only when both the lap marker and lap time columns were
            // found in the header.
            if (tabLine != null
                && !isHeader
                && _indexLapMarker > -1
                && _indexLapTime > -1
                && tabLine[_indexLapMarker] != null
                && tabLine[_indexLapMarker] is string)
            {
                var value = tabLine[_indexLapMarker] as string;
                if (value != null && CustomFilterValues != null)
                {
                    // The comparison ignores case and spaces on both sides, so a filter value of
                    // "out lap" matches a cell containing "OutLap".
                    if (CustomFilterValues.Select(c => c.ToUpperInvariant().Replace(" ", string.Empty)).Contains(value.ToUpperInvariant().Replace(" ", string.Empty)))
                    {
                        var valueTime = DateTime.MinValue;
                        // Parsing uses the current culture and keeps only the time of day,
                        // dropping any date part. A null or unparsable cell becomes a zero
                        // TimeSpan.
                        if (DateTime.TryParse(tabLine[_indexLapTime] != null ? tabLine[_indexLapTime].ToString() : string.Empty, out valueTime))
                        {
                            tabLine[_indexLapTime] = valueTime.TimeOfDay;
                        }
                        else
                        {
                            tabLine[_indexLapTime] = TimeSpan.FromMinutes(0);
                        }
                    }
                }
            }

            // The same array is changed in place and returned. Rows whose marker does not match
            // keep their original lap time value.
            return tabLine;
        }
    }
}
