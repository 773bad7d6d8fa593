using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Atom.IO.LapReportFiles
{
	/// <summary>
	/// Interface to implement to create a new Lap or Event Report
	/// </summary>
	public interface IFileLapReport
	{
		/// <summary>
		/// File path
		/// </summary>
		string FilePath { get; set; }

		/// <summary>
		/// Single lap flag
		/// </summary>
		bool SingleLap { get; set; }

		/// <summary>
		/// RAW lines from the file and the separator character if find
		/// </summary>
		ReadOnlyCollection<string> RawLines { get; }

		/// <summary>
		/// List of pre defined name used to define the lap number column header
		/// </summary>
		IList<string> TrackLapNames { get; }

		/// <summary>
		/// List of pre defined name used to define the run number column header
		/// </summary>
		IList<string> TrackRunNames { get; }

		/// <summary>
		/// List of pre defined name used to define the lap marker column header
		/// </summary>
		IList<string> TrackLapMarkers { get; }

		/// <summary>
		/// List of pre defined name used to define the lapt time column header
		/// </summary>
		IList<string> TrackLapTimes { get; }

		/// <summary>
		/// List of pre defined name used to define the lap in run column header.
		/// A lap in run columns is a column displaying the lap number in a run, not the absolute lap number
		/// </summary>
		IList<string> TrackLapInRun { get; }

		/// <summary>
		/// List of pre defined name used to remove duplicate header labels
		/// By writing, only unique labels are written
		/// </summary>
		IList<string> SuffixList { get; }

		/// <summary>
		/// Empty value
		/// </summary>
		string EmptyValue { get; set; }

		/// <summary>
		/// Custom filter list
		/// </summary>
		List<string> CustomFilterValues { get; set; }

		/// <summary>
		/// Does the report format with computed absolute lap numbers.
		/// By example: Event Reports
		/// </summary>
		bool IsComputedAbsoluteLapNumber { get; }

		/// <summary>
		/// Last read error message
		/// </summary>
		string LastReadErrorMsg { get; }

		/// <summary>
		/// Read the file
		/// </summary>
		/// <returns></returns>
		LapReportReadResult Read();

		/// <summary>
		/// Write the file
		/// </summary>
		/// <param name="mainHeader">The main header</param>
		/// <param name="data">Data</param>
		/// <returns></returns>
		bool Write(List<object[]> mainHeader, List<object[]> data);
	}
}
