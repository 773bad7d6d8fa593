/*
 * Reads a delimited lap report into a list of object rows and writes such rows back out. Read
 * opens the file with retries and then scans it for header blocks. Each block is two lines,
 * channel names followed by plot indexes, and is found by a lap-name column. The first block
 * becomes rows 0 and 1 of the result. Later blocks are merged into it by name and index, and a
 * column map realigns the data rows that follow them. After reading, rows are padded, lap numbers
 * are checked, and each name takes its index as a suffix while the index row is removed; Write
 * expects that shape and splits the names back into two header lines.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Atom.Core;
using NLog;

namespace Atom.IO.LapReportFiles
{
    /// <summary>
    /// The protected virtual members are hooks for derived readers. Read calls GetStreamReader
    /// first, then ReadDummyHeader, then ReadLineFromStream, IsLineToIgnore and
    /// PreProcessHeaderLine while scanning. CheckChannelNameSecondLine runs after each header
    /// block, ApplyCustomFilter on every parsed line, and PostProcessData and AddSuffix once at the
    /// end.
    /// </summary>
    public class FileLapReportBaseV1 : IFileLapReport
    {
        /// <summary>
        /// Lap-number channel names. Header lines are located by these, and GetLapIndex uses them
        /// to find the column that CheckLapsNumber checks. All comparisons ignore case;
        /// IsLineToIgnore and ReadChannelNameLine also ignore underscores.
        /// </summary>
        private readonly List<string> _trackLapNames;

        /// <summary>
        /// Within this class, only IsLineToIgnore reads these, to spot a repeated header line.
        /// </summary>
        private readonly List<string> _trackRunNames;

        private readonly List<string> _trackLapMarkers;

        private readonly List<string> _trackLapTimes;

        private readonly List<string> _trackLapInRun;

        /// <summary>
        /// Known plot index texts. AddSuffix leaves these without the "(0)" ending, and
        /// IsLineToIgnore treats a cell equal to one as a header marker. AddSuffix compares them
        /// against the upper-case suffix, so an entry only matches there when stored in upper case.
        /// </summary>
        private readonly List<string> _suffixList;

        private readonly List<string> _rawLines;

        private string _filePath = string.Empty;

        /// <summary>
        /// When true, Read skips every data line until the end of the stream, so only the file's
        /// last line is parsed as data.
        /// </summary>
        private bool _singleLap = true;

        /// <summary>
        /// Replaced by AutoDetectSeparator for every line scanned while looking for a header. The
        /// last detected value stays in use for later data lines and for Write.
        /// </summary>
        private char _separator = ';';

        /// <summary>
        /// Cell text equal to this value, after commas become dots, is stored as null. It is only
        /// tested when the text does not parse as a number, time or date.
        /// </summary>
        private string? _emptyValue;

        private Logger _logger = LogManager.CreateNullLogger();

        /// <summary>
        /// Read and Write compare this with the upper-cased extension of FilePath, so a match needs
        /// this value in upper case with the leading dot.
        /// </summary>
        private string _fileExtension = ".CSV";

        public FileLapReportBaseV1()
            : base()
        {
            _logger = LogManager.GetCurrentClassLogger();

            _rawLines = new List<string>();
            _trackLapNames = new List<string>();
            _trackRunNames = new List<string>();
            _trackLapMarkers = new List<string>();
            _trackLapInRun = new List<string>();
            _trackLapTimes = new List<string>();
            _suffixList = new List<string>();
        }

        public string FilePath
        {
            get => _filePath;
            set => _filePath = value;
        }

        public ReadOnlyCollection<string> RawLines => _rawLines.AsReadOnly();

        public bool SingleLap
        {
            get => _singleLap;
            set => _singleLap = value;
        }

        public IList<string> TrackLapNames => _trackLapNames;

        public IList<string> TrackRunNames => _trackRunNames;

        public IList<string> TrackLapMarkers => _trackLapMarkers;

        public IList<string> TrackLapTimes => _trackLapTimes;

        public IList<string> TrackLapInRun => _trackLapInRun;

        public IList<string> SuffixList => _suffixList;

        public string? EmptyValue
        {
            get => _emptyValue;
            set => _emptyValue = value;
        }

        public List<string>? CustomFilterValues { get; set; }

        protected char Separator => _separator;

        /// <summary>
        /// Counts lines taken through ReadLineFromStream. Read resets it to 0 before
        /// ReadDummyHeader, and the failure message of ReadChannelNameLine quotes it.
        /// </summary>
        protected int CurrentReadLineNumber { get; set; }

        public Logger Logger => _logger;

        public string FileExtension
        {
            get => _fileExtension;
            set => _fileExtension = value;
        }

        public virtual bool IsComputedAbsoluteLapNumber { get; }

        /// <summary>
        /// Set for the path, existence, extension and empty-header errors, and cleared at the start
        /// of each Read.
        /// </summary>
        public string? LastReadErrorMsg { get; private set; }

        public virtual LapReportReadResult Read()
        {
            string line = string.Empty;
            List<object?[]> retVal = new List<object?[]>();
            List<string> reportMessages = new List<string>();
            _rawLines.Clear();
            LastReadErrorMsg = null;

            // The three checks below throw instead of returning a result, so callers must catch
            // ApplicationException. A failure to open the file is instead reported through the
            // returned messages.
            if (string.IsNullOrEmpty(this.FilePath))
            {
                LastReadErrorMsg = "Path file invalid";
                reportMessages.Add(LastReadErrorMsg.Clone() as string);
                throw new ApplicationException("FileLapReportBase.Read: " + LastReadErrorMsg);
            }

            FileInfo fileInfo = new FileInfo(this.FilePath);
            if (fileInfo.Exists == false)
            {
                LastReadErrorMsg = "Unable to access file " + this.FilePath;
                reportMessages.Add(LastReadErrorMsg.Clone() as string);
                throw new ApplicationException("FileLapReportBase.Read: " + LastReadErrorMsg + " ");
            }

            if (fileInfo.Extension.ToUpperInvariant() != _fileExtension)
            {
                LastReadErrorMsg = "File format not supported";
                reportMessages.Add(LastReadErrorMsg.Clone() as string);
                throw new ApplicationException("FileLapReportBase.Read: " + LastReadErrorMsg);
            }

            // GetStreamReader is retried once a second, whether it throws or returns null. After
            // the 31st failure Read returns the empty data with one message instead of throwing.
            int retry = 0;
            bool exit = false;
            StreamReader? sr = null;
            while (!exit)
            {
                try
                {
                    sr = GetStreamReader();
                    exit = sr != null;

                    if (sr == null)
                    {
                        retry++;
                        Thread.Sleep(1000);
                    }
                }
                catch
                {
                    retry++;
                    Thread.Sleep(1000);
                }

                if (retry > 30)
                {
                    reportMessages.Add("Unable to open file " + this.FilePath + ".");
                    return new LapReportReadResult { Data = retVal, ReportMessages = reportMessages };
                }
            }

            // Holds the two rows of the header block being read, names at 0 and plot indexes at 1.
            List<object?[]> fileHeader = new List<object?[]>();

            // Key file header column index, Value merged header column index
            Dictionary<int, int> headersMap = new Dictionary<int, int>();

            // Widest row seen so far. It stays 0 until the first header block is read, which is
            // what sends the first loop pass looking for a header.
            int maxNumColumn = 0;
            CurrentReadLineNumber = 0;
            bool errorChannelDetected = false;

            ReadDummyHeader(sr);

            // Retrieve the channel name header.
            while (!sr.EndOfStream)
            {
                line = ReadLineFromStream(sr);

                if (line == null)
                {
                    continue;
                }

                // A line starts a new header block when no header exists yet, or when
                // IsLineToIgnore finds a lap, run or suffix name in it. ReadChannelNameLine
                // consumes the block and leaves line holding the first line after it, so that line
                // is still read as data below.
                if (maxNumColumn == 0 || IsLineToIgnore(line))
                {
                    // 2 line header.
                    // The first is the channel name
                    // The second is the number of plot
                    fileHeader.Clear();
                    Result resRead = ReadChannelNameLine(ref line, ref sr, ref fileHeader, ref maxNumColumn);
                    if (resRead.IsFailure)
                    {
                        errorChannelDetected = true;
                        reportMessages.Add(resRead.ErrorMsg);
                    }

                    // A failed search, or a stream that ends right after the name line, leaves
                    // fewer than two rows, and the block is dropped.
                    if (fileHeader.Count < 2)
                    {
                        continue;
                    }

                    AdjustColumns(ref fileHeader, maxNumColumn);
                    AddMissingNames(ref fileHeader, maxNumColumn);

                    // The first block is taken as it is. Later blocks are merged, and headersMap
                    // then sends this block's columns to their merged positions for every
                    // following data row.
                    if (retVal.Count == 0)
                    {
                        retVal.AddRange(fileHeader);
                    }
                    else
                    {
                        UpdateHeadersMap(ref retVal, ref fileHeader, ref headersMap, ref maxNumColumn);
                    }
                }

                if (_singleLap && sr.EndOfStream == false)
                {
                    continue;
                }

                // ReadLine drops a line that is blank or narrower than the merged header. Only an
                // appended row is realigned, and it is always the last one.
                if (line != null && ReadLine(line, ref retVal, ref maxNumColumn))
                {
                    AlignData(ref retVal, retVal.Count - 1, ref headersMap);
                }
            }

            sr.Close();

            // The order matters here. Rows read before a later header block widened the header are
            // padded first. CheckLapsNumber needs the plain names to find the lap column, and only
            // then does AddSuffix remove row 1.
            FillMissingData(ref retVal);
            PostProcessData(ref retVal);

            // A missing lap column is only reported; the data is still returned.
            Result resCheck = CheckLapsNumber(ref retVal);

            if (resCheck.IsFailure)
            {
                reportMessages.Add(resCheck.ErrorMsg);
            }

            AddSuffix(ref retVal);

            // headersMap is filled only when a second header block is merged, so the result rows
            // are checked instead. They stay empty only when no header block was read.
            if (retVal.Count == 0)
            {
                errorChannelDetected = true;

                LastReadErrorMsg = "No header columns found in file.";
                reportMessages.Add(LastReadErrorMsg.Clone() as string);
            }

            return new LapReportReadResult { Data = retVal, ReportMessages = reportMessages, ErrorChannelHeaderDetected = errorChannelDetected };
        }

        /// <summary>
        /// Expects data in the shape Read returns: row 0 holds names with an "_index" suffix, and
        /// the rest are data rows. The mainHeader lines are written first as they are, and every
        /// written line ends with a separator.
        /// </summary>
        public bool Write(List<object[]> mainHeader, List<object?[]> data)
        {
            if (string.IsNullOrEmpty(this.FilePath))
            {
                throw new ApplicationException("FileLapReportBase.Write: Path file invalid");
            }

            FileInfo fileInfo = new FileInfo(this.FilePath);
            if (fileInfo.Extension.ToUpperInvariant() != this._fileExtension)
            {
                throw new ApplicationException("FileLapReportBase.Write: file format not supported");
            }

            // Opening for overwrite is tried up to four times, one second apart. After that Write
            // returns false without throwing.
            int retry = 0;
            bool exit = false;
            StreamWriter? sw = null;
            while (!exit)
            {
                try
                {
                    sw = new StreamWriter(this.FilePath, false, StringTools.DefaultWindowsEncoding);
                    exit = true;    //writing test
                }
                catch
                {
                    retry++;
                    Thread.Sleep(1000);
                }

                if (retry > 3)
                {
                    return false;
                }
            }

            foreach (object[] Line in mainHeader)
            {
                sw.WriteLine($"{string.Join(_separator.ToString(), Line.Select(x => x))}{_separator}");
            }

            if (data.Count > 0)
            {
                string headerChannelName = string.Empty;
                string headerChannelIndex = string.Empty;
                // Row 0 is split back into two header lines at the last underscore, so
                // "Speed_2(0)" gives name "Speed" and index "2(0)". A name with no underscore, or
                // only one at position 0, keeps its whole text with an empty index. A non-string
                // cell writes two empty fields.
                foreach (object? obj in data[0])
                {
                    string? column = obj as string;

                    string channelName = string.Empty;
                    string channelIndex = string.Empty;

                    if (column != null)
                    {
                        int idx = column.LastIndexOf("_", StringComparison.Ordinal);
                        if (idx > 0)
                        {
                            channelName = column.Substring(0, idx);
                            channelIndex = column.Substring(idx + 1);
                        }
                        else
                        {
                            channelName = column;
                        }
                    }

                    headerChannelName = $"{headerChannelName}{channelName}{_separator}";
                    headerChannelIndex = $"{headerChannelIndex}{channelIndex}{_separator}";
                }

                sw.WriteLine(headerChannelName);
                sw.WriteLine(headerChannelIndex);
            }

            // Starts at 1 because row 0 was already written as the two header lines above.
            for (int k = 1; k < data.Count; k++)
            {
                object?[] linedata = data[k];
                sw.WriteLine($"{string.Join(_separator.ToString(), linedata.Select(x => x))}{_separator}");
            }

            sw.Close();

            return true;
        }

        /// <summary>
        /// Runs once, right after CurrentReadLineNumber is reset, so lines it reads through
        /// ReadLineFromStream are counted.
        /// </summary>
        protected virtual void ReadDummyHeader(StreamReader sr)
        {
        }

        /// <summary>
        /// A true result makes Read treat the line as the start of a header block. The line is
        /// parsed by ReadLine into a scratch list with its own width, so the shared width is
        /// untouched. Each cell, with underscores removed and upper-cased, must equal a lap, run or
        /// suffix name exactly; for example "LAP_NUMBER" matches the lap name "LapNumber". A blank
        /// line gives false, and any exception gives true.
        /// </summary>
        protected virtual bool IsLineToIgnore(string aline)
        {
            bool retVal = false;

            try
            {
                List<object[]> data = new List<object[]>();
                int maxNumColumn = 0;
                ReadLine(aline, ref data, ref maxNumColumn);

                if (data != null && data.Count > 0)
                {
                    List<string> trackLapNamesList = TrackLapNames.Select(t => t.Replace("_", string.Empty).ToUpperInvariant()).ToList();
                    List<string> trackRunNamesList = TrackRunNames.Select(t => t.Replace("_", string.Empty).ToUpperInvariant()).ToList();
                    List<string> suffixNamesList = SuffixList.Select(s => s.ToUpperInvariant()).ToList();

                    string? nameToCompare;

                    for (int i = 0; i < data[0].Length; i++)
                    {
                        nameToCompare = data[0][i] == null ? string.Empty : data[0][i].ToString();
                        nameToCompare = nameToCompare.Replace("_", string.Empty);
                        nameToCompare = nameToCompare.ToUpperInvariant();

                        if (trackLapNamesList.Contains(nameToCompare) || trackRunNamesList.Contains(nameToCompare) || suffixNamesList.Contains(nameToCompare))
                        {
                            retVal = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// It can happen that the lap column is preceded by a untitled column. In this case we complete the header with the last valid one
        /// </summary>
        /// <param name="data"></param>
        /// <param name="maxNumColumn"></param>
        protected virtual void AddMissingNames(ref List<object[]> data, int maxNumColumn)
        {
            // Only a column whose plot index is still text counts, because ReadLine has already
            // turned numeric indexes into doubles and the cast then gives null. For example, names
            // Time, Lap, (empty) with indexes 0, A, B become Time, Lap, Lap.
            if (data.Count > 1 && data[0].Length != 0)
            {
                string lastValidName = string.Empty;

                // Skip first data bebause it's the time channel
                if (data[0][0] is string @string)
                {
                    lastValidName = @string;
                }

                for (int i = 1; i < data[0].Length; i++)
                {
                    string? channelName = data[0][i] as string;
                    string? plotIndex = data[1][i] as string;

                    if (string.IsNullOrEmpty(channelName) && !string.IsNullOrEmpty(plotIndex))
                    {
                        data[0][i] = lastValidName;
                    }
                    else if (channelName != null)
                    {
                        lastValidName = channelName;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every parsed line, header lines included, before ReadLine decides whether to
        /// keep it. A returned row narrower than row 0 is dropped.
        /// </summary>
        protected virtual object?[] ApplyCustomFilter(object[] tabLine)
        {
            return tabLine;
        }

        /// <summary>
        /// Runs after the plot index line of a header block is parsed, while data holds only that
        /// block's name and index rows.
        /// </summary>
        protected virtual void CheckChannelNameSecondLine(ref List<object[]> data, ref int maxNumColumn)
        {
        }

        /// <summary>
        /// Folds the plot index row into the names and then removes it, leaving one header row.
        /// Each string name gets "_" plus its index text, with "(0)" appended unless the index is
        /// in SuffixList or ends in ")". A column without an index gets "None" plus its three-digit
        /// position. Example: "Speed" with index 2.0 at column 4 becomes "Speed_2(0)"; without an
        /// index it becomes "Speed_None004".
        /// </summary>
        protected virtual void AddSuffix(ref List<object[]> data)
        {
            if (data.Count > 1)
            {
                for (int i = 0; i < data[0].Length; i++)
                {
                    if (data[0][i] is string)
                    {
                        string suffix = "None" + i.ToString("000");
                        if (data[1].Length > i && data[1][i] != null)
                        {
                            suffix = ToIndexText(data[1][i]);
                        }

                        string suffixToCompatre = suffix.ToUpperInvariant();
                        if (!SuffixList.Contains(suffixToCompatre) && !suffixToCompatre.StartsWith("NONE") && !suffix.EndsWith(")"))
                        {
                            suffix += "(0)";
                        }

                        data[0][i] += $"_{suffix}";
                    }
                }

                data.RemoveAt(1);
            }
        }

        /// <summary>
        /// Read retries when this throws or returns null, so an override can return null to ask for
        /// another attempt.
        /// </summary>
        protected virtual StreamReader GetStreamReader()
        {
            return new StreamReader(this.FilePath, StringTools.DefaultWindowsEncoding);
        }

        /// <summary>
        /// Every call counts toward CurrentReadLineNumber, including the null returned at the end
        /// of the stream.
        /// </summary>
        protected virtual string? ReadLineFromStream(StreamReader sr)
        {
            CurrentReadLineNumber++;
            return sr.ReadLine();
        }

        /// <summary>
        /// Applied with number 1 to each candidate header line before it is split, and with number
        /// 2 to the plot index line.
        /// </summary>
        protected virtual void PreProcessHeaderLine(int headerLineNumber, ref string line)
        {
        }

        /// <summary>
        /// Runs after the rows are padded and before lap numbers are checked, while row 1 is still
        /// the plot index row.
        /// </summary>
        protected virtual void PostProcessData(ref List<object[]> data)
        {
        }

        /// <summary>
        /// Scans from aLine onward for a line of at least two cells in which one cell, with
        /// underscores removed, is a case-insensitive prefix of a lap name; for example, cell "lap"
        /// matches lap name "Lap_Number". That line and the next are parsed into data as names and
        /// plot indexes. aLine is then advanced once more, so on return it holds the line after the
        /// block. Lines scanned before the match are discarded, and a failure names the skipped
        /// range.
        /// </summary>
        private Result ReadChannelNameLine(ref string aLine, ref StreamReader sr, ref List<object?[]> data, ref int maxNumColumn)
        {
            bool lapNameFound = false;
            int startLine = CurrentReadLineNumber;

            string[] trackLapNames = TrackLapNames.Select(t => t.Replace("_", string.Empty)).ToArray();

            while (!sr.EndOfStream && lapNameFound == false)
            {
                // The separator is detected again for each scanned line, before trailing
                // separators are trimmed with it.
                AutoDetectSeparator(aLine);
                aLine = aLine.TrimEnd(_separator);

                PreProcessHeaderLine(1, ref aLine);

                string[] header = aLine.Split(_separator);
                if (header.Length > 1)
                {
                    for (int c = 0; c < header.Length; c++)
                    {
                        string potentialTrackLap = header[c];
                        potentialTrackLap = potentialTrackLap.Replace("_", string.Empty);

                        if (string.IsNullOrWhiteSpace(potentialTrackLap) == false && trackLapNames.Any(x => x.StartsWith(potentialTrackLap, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            lapNameFound = true;

                            ReadLine(aLine, ref data, ref maxNumColumn);
                            aLine = ReadLineFromStream(sr);

                            // When the line just read is the last in the stream, it is not parsed.
                            // Only the name row is then stored, and Read drops the block.
                            if (sr.EndOfStream || aLine == null)
                            {
                                break;
                            }

                            PreProcessHeaderLine(2, ref aLine);

                            ReadLine(aLine, ref data, ref maxNumColumn);

                            CheckChannelNameSecondLine(ref data, ref maxNumColumn);
                            break;
                        }
                    }
                }

                aLine = ReadLineFromStream(sr);
            }

            if (!lapNameFound)
            {
                return Result.Fail($"The mandatory channel \"Absolute lap number\" has not been found between lines {startLine} and {CurrentReadLineNumber}. The data has been ignored.");
            }

            return Result.Ok();
        }

        /// <summary>
        /// Splits one line into a typed row. Each cell has commas turned into dots and is tried in
        /// order as an invariant double, a TimeSpan (only with both ':' and '.'), a DateTime, the
        /// EmptyValue token (null), and finally text. The row is appended only when data is empty
        /// or row 0 is not wider than it; otherwise false is returned.
        /// </summary>
        private bool ReadLine(string aLine, ref List<object?[]> data, ref int maxNumColumn)
        {
            aLine = aLine.TrimEnd(_separator);
            if (aLine.IsNullOrEmpty())
            {
                return false;
            }

            string[] row = aLine.Split(_separator);
            // Rows are allocated at the widest width seen so far, not just this line's width, so
            // cells past the line's end stay null.
            maxNumColumn = Math.Max(maxNumColumn, row.Length);
            object?[] newLine = new object[maxNumColumn];

            for (int i = 0; i < row.Length; i++)
            {
                bool isHour = false;
                bool isMaybeShortDateTime = false;
                if (string.IsNullOrEmpty(row[i]) == false)
                {
                    string parseValue = row[i].Replace(',', '.');

                    // A single colon means minutes and seconds: "1:23.456" becomes "00:1:23.456",
                    // which TimeSpan reads as 1 minute 23.456 seconds.
                    if (parseValue.Contains(":") && parseValue.Contains("."))
                    {
                        if (parseValue.Count(c => c == ':') == 1)
                        {
                            parseValue = "00:" + parseValue;
                        }

                        isHour = true;
                    }
                    else if (parseValue.Contains(":") && !parseValue.Contains("/"))
                    {
                        // It's harly the hour, it maybe a DateTime without full year
                        isMaybeShortDateTime = true;
                    }

                    // Double is tried first, so a plain number never becomes a TimeSpan or
                    // DateTime. The TimeSpan and DateTime parses use the current culture.
                    if (double.TryParse(parseValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double valueDouble))
                    {
                        newLine[i] = valueDouble;
                    }
                    else if (TimeSpan.TryParse(parseValue, out TimeSpan valueTimeSpan) && isHour)
                    {
                        newLine[i] = valueTimeSpan;
                    }
                    else if (DateTime.TryParse(parseValue, out DateTime valueDateTime))
                    {
                        // Only for colon values without '.' or '/' is a parsed year below 2000
                        // moved forward by 2000 years.
                        if (isMaybeShortDateTime && valueDateTime.Year < 2000)
                        {
                            valueDateTime = valueDateTime.AddYears(2000);
                        }

                        newLine[i] = valueDateTime;
                    }
                    else if (parseValue == this.EmptyValue)
                    {
                        newLine[i] = null;
                    }
                    else
                    {
                        newLine[i] = parseValue;
                    }
                }
                else
                {
                    newLine[i] = null;
                }
            }

            newLine = ApplyCustomFilter(newLine);

            if (data != null && (data.Count == 0 || (data.Count > 0 && data[0].Length <= newLine.Length)))
            {
                data.Add(newLine);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Walks data rows from index 1, comparing each lap value with the last kept one and with
        /// the next row's, and lets CheckLap fix or mark rows. Rows whose lap cell is missing or
        /// not a double are skipped and do not become the previous lap.
        /// </summary>
        private Result CheckLapsNumber(ref List<object[]> data)
        {
            GetLapIndex(ref data, out int lapIndex);

            if (lapIndex == -1)
            {
                return Result.Fail("Unable to check the lap number consistency.");
            }

            // NaN means no lap has been kept yet, so the first numeric lap row is never checked.
            double previousLap = double.NaN;

            List<int> toRemoveLines = new List<int>();

            for (int i = 1; i < data.Count; i++) // keep the 1st entry untouched for header names.
            {
                object[] lineData = data[i];

                if (lineData.Length <= lapIndex || lineData[lapIndex] is not double)
                {
                    continue;
                }

                double currentLap = (double)lineData[lapIndex];
                double nextLap = double.NaN;

                if (i < (data.Count - 1))
                {
                    object[] nextLineData = data[i + 1];
                    if (nextLineData.Length > lapIndex && nextLineData[lapIndex] is double)
                    {
                        nextLap = (double)nextLineData[lapIndex];
                    }
                }

                if (!double.IsNaN(previousLap))
                {
                    CheckLap(ref lineData, currentLap, previousLap, nextLap, ref toRemoveLines, i, lapIndex);
                }

                // The previous lap is read after CheckLap, so a corrected value is used, and a
                // removed row does not advance it.
                if (!toRemoveLines.Contains(i))
                {
                    previousLap = (double)lineData[lapIndex];
                }
            }

            // Remove lap lines that are ignored due to incoherence between the lap numbers.
            for (int i = toRemoveLines.Count - 1; i >= 0; i--)
            {
                int lineIndex = toRemoveLines[i];
                data[lineIndex] = null;
            }

            // Marked rows were nulled first so the recorded indexes stayed valid while marking;
            // this pass then compacts the list.
            int index = 0;

            while (index < data.Count)
            {
                if (data[index] == null)
                {
                    data.RemoveAt(index);
                }
                else
                {
                    index++;
                }
            }

            return Result.Ok();
        }

        /// <summary>
        /// A row is left alone when it is exactly one lap after the previous one. With laps 3, 7,
        /// 5, diffNext is 2, so 7 is rewritten to 4 in the array held by data. With 3, 9, 4,
        /// diffNext is 1, so the row with 9 is marked for removal. A mismatching row with no
        /// numeric next lap is also removed, and any other diffNext keeps the row unchanged.
        /// </summary>
        private void CheckLap(ref object?[] lineData, double currentLap, double previousLap, double nextLap, ref List<int> toRemoveLines, int index, int lapIndex)
        {
            double diff = currentLap - previousLap;
            double diffNext = nextLap - previousLap;

            bool hasNextLap = !double.IsNaN(nextLap);

            if (diff != 1)
            {
                if (hasNextLap)
                {
                    if (diffNext == 2)
                    {
                        // Previous lap is ok, current lap is wrong an d should be updated.
                        lineData[lapIndex] = previousLap + 1;
                    }
                    else if (diffNext == 1)
                    {
                        _logger.Warn("Lap number {0} seens to be incoherent. It has been ignored.", currentLap);
                        toRemoveLines.Add(index);
                    }
                }
                else
                {
                    _logger.Warn("Lap number {0} seens to be incoherent. It has been ignored.", currentLap);
                    toRemoveLines.Add(index);
                }
            }
        }

        /// <summary>
        /// Finds the first header column whose name equals a lap name, ignoring case, or gives -1.
        /// Unlike header detection, underscores and prefixes count here, and it must run before
        /// AddSuffix changes the names.
        /// </summary>
        private void GetLapIndex(ref List<object[]> data, out int lapIndex)
        {
            lapIndex = -1;

            if (data.Count > 0)
            {
                for (int i = 0; i < data[0].Length; i++)
                {
                    if (data[0][i] is string channel)
                    {
                        channel = channel.ToUpperInvariant();

                        foreach (string item in this.TrackLapNames)
                        {
                            if (channel == item.ToUpperInvariant())
                            {
                                lapIndex = i;
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares piece counts, and commas must be strictly more frequent to win: "a,b;c" gives 2
        /// against 2 and keeps ';'.
        /// </summary>
        private void AutoDetectSeparator(string line)
        {
            int commaCount = line.Split(',').Length;
            int semicolonCount = line.Split(';').Length;

            if (commaCount > semicolonCount)
            {
                _separator = ',';
            }
            else
            {
                _separator = ';';
            }
        }

        /// <summary>
        /// Pads both header rows to maxNumColumn when either is shorter, so the index row lookups
        /// by column position in AddMissingNames and UpdateHeadersMap stay in range. Needs two
        /// rows, which Read checks first.
        /// </summary>
        private void AdjustColumns(ref List<object?[]> data, int maxNumColumn)
        {
            if (data[0].Length < maxNumColumn || data[1].Length < maxNumColumn)
            {
                object?[] tempo = new object[maxNumColumn];
                data[0].CopyTo(tempo, 0);
                data[0] = tempo;

                tempo = new object[maxNumColumn];
                data[1].CopyTo(tempo, 0);
                data[1] = tempo;
            }
        }

        /// <summary>
        /// Matches each column of a new header block to the merged header by exact name and index
        /// text, recording new position to merged position in headersMap. A column not found is
        /// appended to both merged rows, and the width grows. Example: merged Time, Lap, Speed and
        /// new Time, Lap, Rpm with equal indexes give 0→0, 1→1 and 2→3, with Rpm added at 3.
        /// Columns missing a name or index are left out.
        /// </summary>
        private void UpdateHeadersMap(ref List<object?[]> data, ref List<object?[]> headers, ref Dictionary<int, int> headersMap, ref int maxNumColumn)
        {
            headersMap.Clear();

            for (int i = 0; i < headers[0].Length; i++)
            {
                string channelName = (string)headers[0][i];
                string sufixName = ToIndexText(headers[1][i]);

                if (channelName == null || sufixName == null)
                {
                    continue;
                }

                bool sucess = false;
                int j;

                for (j = 0; j < data[0].Length; j++)
                {
                    if (channelName.Equals((string)data[0][j]) && sufixName.Equals(ToIndexText(data[1][j])))
                    {
                        sucess = true;
                        break;
                    }
                }

                if (sucess)
                {
                    headersMap.Add(i, j);
                    continue;
                }

                // The header channel has to be added.

                int currentLength = data[0].Length + 1;
                object?[] tempo = new object[currentLength];
                data[0].CopyTo(tempo, 0);
                data[0] = tempo;
                data[0][currentLength - 1] = channelName;

                tempo = new object?[currentLength];
                data[1].CopyTo(tempo, 0);
                data[1] = tempo;
                data[1][currentLength - 1] = sufixName;

                headersMap.Add(i, currentLength - 1);

                maxNumColumn = Math.Max(maxNumColumn, currentLength);
            }
        }

        /// <summary>
        /// Rebuilds the row so each value moves from its column in the latest header block to its
        /// merged column, and columns not in the map end up null. It does nothing until a second
        /// header block has been merged.
        /// </summary>
        private void AlignData(ref List<object[]> data, int index, ref Dictionary<int, int> headersMap)
        {
            if (headersMap.Count == 0)
            {
                return;
            }

            object?[] tempo = new object?[data[index].Length];
            data[index].CopyTo(tempo, 0);

            data[index] = new object[tempo.Length];

            foreach (KeyValuePair<int, int> kvp in headersMap)
            {
                data[index][kvp.Value] = tempo[kvp.Key];
            }
        }

        /// <summary>
        /// Rows read before a later block widened the header are shorter than row 0. They are
        /// copied into arrays of the header's width, with nulls at the end.
        /// </summary>
        private void FillMissingData(ref List<object?[]> data)
        {
            if (data.Count > 1)
            {
                int headerSize = data[0].Length;

                for (int i = 1; i < data.Count; i++)
                {
                    if (data[i].Length < headerSize)
                    {
                        object?[] tempo = new object[headerSize];
                        data[i].CopyTo(tempo, 0);
                        data[i] = tempo;
                    }
                }
            }
        }

        /// <summary>
        /// Gives index cells a culture-independent text, so a parsed 2.0 compares and prints as
        /// "2". Null stays null, which UpdateHeadersMap uses to skip a column.
        /// </summary>
        private static string? ToIndexText(object? value)
        {
            return value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
