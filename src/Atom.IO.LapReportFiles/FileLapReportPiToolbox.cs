/*
 * Reads PiToolbox CSV lap reports through the Excel-based reader, turning Outing lines into a run
 * number carried on the rows that follow. ReadLineFromStream skips blank lines, consumes each
 * Outing line to update _currentRunNumber, and prefixes every returned line with four new cells
 * starting with that run number. PreProcessHeaderLine names those cells Outing, Absolute lap,
 * Comment and TimeOfDay, and PostProcessData fills the lap number and time of day. Read resets the
 * run number for each file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Atom.IO.OfficeFiles;
using NLog;

namespace Atom.IO.LapReportFiles
{
	/// <summary>
	/// PiToolbox lap report (csv) file format
	/// </summary>
	public class FileLapReportPiToolbox : FileLapReportExcel
	{
		private const string AbsoluteLap = "Absolute lap";
		private const string Outing = "Outing";
		private const string Comment = "Comment";
		private const string Lap = "Lap";
		private const string LapTimeSec = "Lap time (sec)";
		private const string LapTimeMinSec = "Lap time (min:sec)";
		private const string TimeOfDay = "TimeOfDay";
		private const string GlobalTime = "Global Time (s)";

		private int _currentRunNumber;

		public FileLapReportPiToolbox()
		{
			TrackLapNames.Add(AbsoluteLap);
			TrackRunNames.Add(Outing);
			TrackLapMarkers.Add(Comment);
			TrackLapInRun.Add(Lap);
			TrackLapTimes.Add(LapTimeSec);
			TrackLapTimes.Add(LapTimeMinSec);
		}

		public override bool IsComputedAbsoluteLapNumber
		{
			get { return true; }
		}

		public override LapReportReadResult Read()
		{
			_currentRunNumber = 0;
			return base.Read();
		}

		protected override void AddSuffix(ref List<object[]> data)
		{
			if (data.Count > 1)
			{
				for (int c = 0; c < data[0].Length; c++)
				{
					if ((data[0][c] is string headerName) && (data[1].Length > c) && (data[1][c] is string suffix))
					{
						data[0][c] = $"{headerName}_{suffix}";
					}
				}

				data.RemoveAt(1);
			}
		}

		protected override string ReadLineFromStream(StreamReader sr)
		{
			string rep = null;

			while (true)
			{
				rep = base.ReadLineFromStream(sr);

				// At end of stream there is no line left to prefix.
				if (rep == null)
				{
					return rep;
				}

				if (string.IsNullOrEmpty(rep) || rep.All(x => Separator.Equals(x)))
				{
					continue;
				}

				bool isOutingNumber = false;

				if (rep.ToLowerInvariant().Contains(Outing.ToLowerInvariant()))
				{
					var cells = rep.Split(Separator);

					for (int c = 0; c < cells.Length; c++)
					{
						if (Outing.Equals(cells[c], StringComparison.InvariantCultureIgnoreCase))
						{
							// The run number is the text after the last colon in the cell
							// following Outing, e.g. "Run: 4" gives 4; unparseable text keeps the
							// previous number, and the Outing line is skipped either way.
							if (++c < cells.Length)
							{
								if (!string.IsNullOrEmpty(cells[c]))
								{
									var toOutingNumber = cells[c].Split(':');

									if (toOutingNumber.Length > 0 && int.TryParse(toOutingNumber[toOutingNumber.Length - 1], out int currentRunNumber))
									{
										_currentRunNumber = currentRunNumber;
									}
								}
							}

							isOutingNumber = true;

							break;
						}
					}
				}

				if (!isOutingNumber)
				{
					break;
				}
			}

			// Before any Outing line the run cell is empty; the prefix shifts every original
			// column four places right.
			rep = $"{(_currentRunNumber > 0 ? _currentRunNumber.ToString() : string.Empty)}{Separator}{Separator}{Separator}{Separator}" + rep;

			return rep;
		}

		protected override void PreProcessHeaderLine(int headerLineNumber, ref string line)
		{
			var headerLineArray = line.Split(Separator);

			if (headerLineArray.Length < 3)
			{
				return;
			}

			// Only a line whose first three cells are empty, as the prefix leaves them before a
			// run number is known, is renamed as a header.
			for (int i = 0; i < 3; i++)
			{
				if (!string.IsNullOrEmpty(headerLineArray[i]))
				{
					return;
				}
			}
			
			if (headerLineNumber == 1)
			{
				headerLineArray[0] = Outing;
				headerLineArray[1] = AbsoluteLap;
				headerLineArray[2] = Comment;
				headerLineArray[3] = TimeOfDay;

				line = string.Join($"{Separator}{string.Empty}", headerLineArray);
			}
		}

		protected override void PostProcessData(ref List<object[]> data)
		{
			int lapCount = 0;
			int globalTimeColumn = -1;

			for (int i = 0; i < data.Count; i++)
			{
				if (i == 1)
				{
					//duplicate unit column
					data[0][4] = data[1][4];
					data[0][5] = data[1][5];

					data[1][4] = null;
					data[1][5] = null;

					for (int c = 0; c < data[0].Length; c++)
					{
						if (string.Equals(GlobalTime, data[0][c] as string, StringComparison.InvariantCultureIgnoreCase))
						{
							globalTimeColumn = c;
							break;
						}
					}
				}
				// skip absolute lap and unit rows
				else if (i > 1)
				{
					//compute missing absolute lap number
					lapCount++;
					// Absolute lap counts data rows from 1, starting at the third row.
					data[i][1] = lapCount;

					if (globalTimeColumn >= 0)
					{
						try
						{
							// Seconds become a whole number and are divided by 86400, e.g. 3600
							// gives about 0.0417; a failed conversion leaves the TimeOfDay cell
							// unset.
							var globalTimeValue = Convert.ToInt64(data[i][globalTimeColumn]);

							data[i][3] = globalTimeValue / 86400d;
						}
						catch
						{
						}
					}
				}
			}
		}


	}
}
