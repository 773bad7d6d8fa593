using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Atom.IO.OfficeFiles;
using NLog;

namespace Atom.IO.LapReportFiles
{
	/// <summary>
	/// Motec lap report (csv) file format
	/// </summary>
	public class FileLapReportMotec : FileLapReportBase
	{
		private const string AbsoluteLap = "Absolute lap";
		private const string RunName = "Run Name";
		private const string LapComment = "Lap Comment";
		private const string LapInRun = "Lap In Run";
		private const string Laptime = "Laptime";

		private const string EventName = "Event Name";
		private const string SessionName = "Session Name";
		private const string TimeOfDay = "TimeOfDay";
		private const string SessionTimeOfDay = "SessionTimeOfDay [s]";

		/// <summary>
		/// Index of the Event Name column; it stays 0 unless the first non-empty header cell after
		/// index 0 lies beyond index 5.
		/// </summary>
		private int _columnOffset;

		public FileLapReportMotec()
		{
			TrackLapNames.Add(AbsoluteLap);
			TrackRunNames.Add(RunName);
			TrackLapMarkers.Add(LapComment);
			TrackLapInRun.Add(LapInRun);
			TrackLapTimes.Add(Laptime);

			SuffixList.Add("INFO");
			SuffixList.Add("MIN");
			SuffixList.Add("MAX");
			SuffixList.Add("AVG");
			SuffixList.Add("START");
			SuffixList.Add("END");
			SuffixList.Add("MED");
			SuffixList.Add("STDEV");
			SuffixList.Add("CHANGE");
		}

		public override bool IsComputedAbsoluteLapNumber
		{
			get { return true; }
		}

		public override LapReportReadResult Read()
		{
			_columnOffset = 0;
			return base.Read();
		}

		/// <summary>
		/// Merges the second header row into the first as name_suffix, e.g. Speed over MAX gives
		/// Speed_MAX, then drops the second row; a cell keeps its name when either part is not a
		/// string.
		/// </summary>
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
			var line = base.ReadLineFromStream(sr);

			if (line == null)
			{
				return null;
			}

			var sb = new StringBuilder();
			var cellText = new StringBuilder();
			bool delim = false;

			// Commas outside quotes end a cell, commas inside quotes stay in the cell text, and
			// the quote characters themselves are dropped.
			foreach (var c in line)
			{
				if (c is '"')
				{
					if (!delim)
					{
						delim = true;
					}
					else
					{
						delim = false;

						var digitCount = 0;

						for (int i = 0; i < cellText.Length; i++)
						{
							if (!char.IsDigit(cellText[i]) && (cellText[i] != ',') && (cellText[i] != '.') && (cellText[i] != '-') && (cellText[i] != ' '))
							{
								digitCount = 0;
								break;
							}

							if (cellText[i] == ',')
							{
								digitCount++;
							}
						}

						// On the closing quote, a cell holding only digits, commas, dots, minus
						// signs and spaces with exactly one comma gets that comma as a decimal
						// point, e.g. "12,5" becomes 12.5; any other quoted text has its commas
						// turned into spaces, e.g. "1,234,567" becomes 1 234 567.
						cellText.Replace(',', digitCount == 1 ? '.' : ' ');
					}
				}
				else if ((c is ',') && !delim)
				{
					sb.Append(cellText);
					sb.Append(c);
					cellText.Clear();
				}
				else
				{
					cellText.Append(c);
				}
			}

			sb.Append(cellText);

			return sb.ToString();
		}

		protected override void PreProcessHeaderLine(int headerLineNumber, ref string line)
		{
			var headerLineArray = line.Split(Separator);

			if (headerLineArray.Length < 5)
			{
				return;
			}
			
			if (headerLineNumber == 1)
			{
				_columnOffset = 0;

				int i = 1;
				for (; i < headerLineArray.Length; i++)
				{
					if (!string.IsNullOrEmpty(headerLineArray[i]))
					{
						break;
					}
				}

				// Example: a first non-empty cell at index 7 gives offset 2, so columns 2 to 6 are
				// renamed; at index 5 or less, or with no non-empty cell, the offset stays 0.
				if ((i > 5) && (i < headerLineArray.Length))
				{
					_columnOffset = i - 5;
				}

				headerLineArray[_columnOffset + 0] = EventName;
				headerLineArray[_columnOffset + 1] = SessionName;
				headerLineArray[_columnOffset + 2] = RunName;
				headerLineArray[_columnOffset + 3] = LapInRun;
				headerLineArray[_columnOffset + 4] = Laptime;

				// The three appended names land at Length-3, Length-2 and Length-1 of each parsed
				// row, the positions PostProcessData writes to.
				line = string.Join($"{Separator}{string.Empty}", headerLineArray) + Separator + LapComment + Separator + AbsoluteLap + Separator + TimeOfDay;
			}
			else
			{
				headerLineArray[_columnOffset + 0] = "End";
				headerLineArray[_columnOffset + 1] = "End";
				headerLineArray[_columnOffset + 2] = "End";
				headerLineArray[_columnOffset + 3] = "End";
				headerLineArray[_columnOffset + 4] = "End";
				
				line = string.Join($"{Separator}{string.Empty}", headerLineArray) + Separator + "End" + Separator + "End" + Separator + "End";
			}
		}
		
		protected override void PostProcessData(ref List<object[]> data)
		{
			string lastRunKey = string.Empty;

			int lapCount = 0;
			int runCount = 0;
			int currentRunlapCount = 0;
			int sessionTimeOfDayColumn = -1;

			for (int i = 0; i < data.Count; i++)
			{
				if (i == 0)
				{
					for (int c = 0; c < data[0].Length; c++)
					{
						if (string.Equals(SessionTimeOfDay, data[0][c] as string, StringComparison.InvariantCultureIgnoreCase))
						{
							sessionTimeOfDayColumn = c;
							break;
						}
					}
				}

				// skip header rows
				if (i < 2)
				{
					continue;
				}

				//compute missing absolute lap number
				var lapLine = data[i];

				// A new run starts whenever the event, session or run text differs from the
				// previous row, and the run cell becomes the running count, e.g. runs A, A, B
				// become 1, 1, 2.
				string currentRunKey = (lapLine[_columnOffset] as string ?? string.Empty) + (lapLine[_columnOffset + 1] as string ?? string.Empty) + (lapLine[_columnOffset + 2] as string ?? string.Empty);

				if (lastRunKey != currentRunKey)
				{
					lastRunKey = currentRunKey;
					runCount++;
				}

				lapLine[_columnOffset + 2] = runCount;

				lapCount++;
				lapLine[lapLine.Length - 2] = lapCount;

				// compute lap in run column
				if (lapLine[_columnOffset + 3] is string stringLapInRunValue)
				{
					// Example: "Out Lap" becomes out and "Lap 3" becomes 3. An out lap resets the
					// count to 0, an in lap takes the previous number plus one, both are marked in
					// the comment column, and unparseable text is left as is.
					stringLapInRunValue = stringLapInRunValue.ToLowerInvariant().Replace("lap", string.Empty).Trim();

					if (stringLapInRunValue == "out")
					{
						lapLine[_columnOffset + 3] = 0;
						currentRunlapCount = 0;
						lapLine[lapLine.Length - 3] = "Out";
					}
					else if (stringLapInRunValue == "in")
					{
						currentRunlapCount++;
						lapLine[_columnOffset + 3] = currentRunlapCount;
						lapLine[lapLine.Length - 3] = "In";
					}
					else if (int.TryParse(stringLapInRunValue, out int lapInRunIntValue))
					{
						lapLine[_columnOffset + 3] = lapInRunIntValue;
						currentRunlapCount = lapInRunIntValue;
					}
				}

				if (sessionTimeOfDayColumn >= 0)
				{
					try
					{
						var sessionTimeOfDayValue = Convert.ToDouble(lapLine[sessionTimeOfDayColumn]);

						// Seconds divided by 86400 give a fraction of a day, e.g. 43200 gives 0.5;
						// a failed conversion leaves the cell unset.
						lapLine[lapLine.Length - 1] = sessionTimeOfDayValue / 86400;
					}
					catch
					{
					}
				}
			}
		}
	}
}
