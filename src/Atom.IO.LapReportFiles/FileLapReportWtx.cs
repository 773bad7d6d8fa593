/*
 * Reads WTX lap or event reports by registering several header aliases for each key column, extra
 * suffixes such as EVENT, FIRST and LAST, and NoRx as the empty value.
 */
using Atom.IO.OfficeFiles;
using NLog;

namespace Atom.IO.LapReportFiles
{
	/// <summary>
	/// WTX mesures Lap- or Event - Report
	/// </summary>
	public class FileLapReportWtx : FileLapReportBase
	{
		public FileLapReportWtx()
		{
			// csv header definition
			TrackLapNames.Add("tracklap");
			TrackLapNames.Add("track_lap");
			TrackLapNames.Add("tl");

			TrackRunNames.Add("trackrun");
			TrackRunNames.Add("track_run");
			TrackRunNames.Add("tr");

			TrackLapMarkers.Add("lapmarker");
			TrackLapMarkers.Add("lap_marker");
			TrackLapMarkers.Add("mrk");

			TrackLapInRun.Add("lap");

			TrackLapTimes.Add("laptime");
			TrackLapTimes.Add("lap_time");

			// suffix supplement
			SuffixList.Add("INFO");
			SuffixList.Add("MIN");
			SuffixList.Add("MAX");
			SuffixList.Add("AVG");
			SuffixList.Add("START");
			SuffixList.Add("END");
			SuffixList.Add("MED");
			SuffixList.Add("STDEV");
			SuffixList.Add("CHANGE");
			SuffixList.Add("EVENT");
			SuffixList.Add("FIRST");
			SuffixList.Add("LAST");

			EmptyValue = "NoRx";
		}

		protected override bool IsRelevantError(int startlineNumber, int currentReadLineNumber)
		{
			// A read error is ignored when the start line is 1 and the CurrentReadLineNumber
			// property is 3; every other case goes to the base rule.
			if ((startlineNumber == 1) && (CurrentReadLineNumber == 3))
			{
				return false;
			}

			return base.IsRelevantError(startlineNumber, currentReadLineNumber);
		}
	}
}
