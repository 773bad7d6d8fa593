/*
 * Reads session resume lap reports with a single header row after three discarded preamble lines,
 * treating empty strings, "NaN" text and NaN doubles as missing values. The second row is filled
 * with info and then removed. The lap column is the first header matching a TrackLapNames entry
 * case-insensitively, or -1 when none matches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Atom.IO.OfficeFiles;
using NLog;

namespace Atom.IO.LapReportFiles
{
	/// <summary>
	/// Session resume lap report file format
	/// </summary>
	public class FileLapReportSessionResume : FileLapReportBase
	{
		public FileLapReportSessionResume()
		{
			TrackLapNames.Add("total_lap_rep");
			TrackRunNames.Add("outing");
			TrackLapMarkers.Add("comments");
			TrackLapInRun.Add("lap");
			TrackLapTimes.Add("laptime");

			EmptyValue = "NaN";

		}

		protected override bool Has2LineHeader
		{
			get
			{
				return false;
			}
		}

		protected override void ReadDummyHeader(StreamReader sr)
		{
			sr.ReadLine();
			sr.ReadLine();
			sr.ReadLine();
		}

		protected override object[] ApplyCustomFilter(object[] tabLine, bool isHeader)
		{
			for (int i = 0; i < tabLine.Length; i++)
			{
				if (tabLine[i] is string)
				{
					var str = tabLine[i] as string;

					// Cells set to null here count as missing; any other value passes through
					// unchanged.
					if (string.IsNullOrEmpty(str) || str == "NaN")
					{
						tabLine[i] = null;
					}
				}
				else if (tabLine[i] is double and Double.NaN)
				{
					tabLine[i] = null;
				}
			}

			return tabLine;
		}

		protected override void CheckChannelNameSecondLine(ref List<object[]> data, ref int maxNumColumn)
		{
			if (data.Count > 1)
			{
				// Every cell of the second row gets the same info label; this is the row AddSuffix
				// removes.
				for (var i = 0; i < data[1].Length; i++)
				{
					data[1][i] = "info";
				}
			}
		}

		protected override void AddSuffix(ref List<object[]> data)
		{
			// remove second row
			if (data.Count > 1)
			{
				data.RemoveAt(1);
			}
		}

		protected override void GetLapIndex(ref List<object[]> data, out int lapIndex)
		{
			lapIndex = -1;

			if (data.Count > 0)
			{
				var h1 = data[0];

				for (var j = 0; j < h1.Length; j++)
				{
					if (h1[j] is string)
					{
						var headerName = h1[j] as string;

						foreach (var lapName in TrackLapNames)
						{
							if (headerName.Equals(lapName, StringComparison.InvariantCultureIgnoreCase))
							{
								lapIndex = j;
								return;
							}
						}
					}
				}
			}
		}
	}
}
