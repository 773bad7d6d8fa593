/*
 * Reads a delimited lap report text file into a table of rows, and writes such a table back. Read
 * validates the path and extension and loads every line after an optional format-specific dummy
 * header. It then walks the lines with CurrentReadLineNumber as a shared cursor. Lines holding a
 * known lap or run channel name start a two-row channel header (ReadChannelNameLine), and other
 * lines are parsed by ReadLine into typed cells. Later repeated headers are merged into the first
 * one through a column map applied by AlignData, and the result is padded, lap-checked and given
 * joined name_suffix headers. Virtual hooks let derived formats change opening, header
 * preprocessing, filtering and post-processing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Atom.Core;
using NLog;

namespace Atom.IO.LapReportFiles
{
    /// <summary>
    /// This class is not intended to be instantiate
    /// </summary>
    public class FileLapReportBase : IFileLapReport
    {
        /// <summary>
        /// Channel names that mark the absolute lap number. Header detection compares them with
        /// underscores removed, while GetLapIndex compares them as written, either alone or as
        /// first_second.
        /// </summary>
        private readonly List<string> _trackLapNames;
        /// <summary>
        /// Run channel names, used only by IsLineToIgnore. A data line containing one starts a new
        /// header scan, but ReadChannelNameLine still needs a lap name before it accepts a header.
        /// </summary>
        private readonly List<string> _trackRunNames;
        private readonly List<string> _trackLapMarkers;
        private readonly List<string> _trackLapTimes;
        private readonly List<string> _trackLapInRun;
        /// <summary>
        /// Known second-row header names. When non-empty, header detection also looks at the next
        /// non-empty line and joins each cell with the one below it. AddSuffix checks the
        /// upper-cased suffix against this list.
        /// </summary>
        private readonly List<string> _suffixList;
        private readonly List<string> _rawLines;
        /// <summary>
        /// Text that marks an absent value: ReadLine stores null for a text cell equal to it. It is
        /// null by default, so no cell matches until it is set.
        /// </summary>
        private string _emptyValue;
        private string _filePath = string.Empty;
        /// <summary>
        /// When true, Read parses only the last non-empty line of the file as a data row. When
        /// false, every non-header line is parsed.
        /// </summary>
        private bool _singleLap = true;
        /// <summary>
        /// Shared by ReadLine and Write. AutoDetectSeparator overwrites it for every line examined
        /// as a possible header, so data rows are split with the separator of the last such line.
        /// </summary>
        private char _separator = ';';
        private Logger _logger = LogManager.CreateNullLogger();
        /// <summary>
        /// Compared with the file's extension upper-cased with the invariant culture, so a value
        /// set here must be upper case and include the leading dot to match.
        /// </summary>
        private string _fileExtension = ".CSV"; //Default

        /// <summary>
        /// 
        /// </summary>
        public FileLapReportBase()
        {
            // Replaces the null logger set on the field, so CheckLap warnings reach the class
            // logger. The readonly lists are created once here and the properties hand out these
            // same instances, so callers fill them in place before calling Read.
            _logger = LogManager.GetCurrentClassLogger();
            _rawLines = new List<string>();
            _trackLapNames = new List<string>();
            _trackRunNames = new List<string>();
            _trackLapMarkers = new List<string>();
            _trackLapInRun = new List<string>();
            _trackLapTimes = new List<string>();
            _suffixList = new List<string>();
        }

        #region IFileLapReport Members

        /// <inheritdoc/>
        public string FilePath
        {
            set { _filePath = value; }
            get { return _filePath; }
        }

        /// <inheritdoc/>
        public ReadOnlyCollection<string> RawLines => _rawLines.AsReadOnly();

        /// <inheritdoc/>
        public bool SingleLap
        {
            set { _singleLap = value; }
            get { return _singleLap; }
        }

        /// <inheritdoc/>
        public IList<string> TrackLapNames => _trackLapNames;

        /// <inheritdoc/>
        public IList<string> TrackRunNames => _trackRunNames;

        /// <inheritdoc/>
        public IList<string> TrackLapMarkers => _trackLapMarkers;

        /// <inheritdoc/>
        public IList<string> TrackLapTimes => _trackLapTimes;

        /// <inheritdoc/>
        public IList<string> TrackLapInRun => _trackLapInRun;

        /// <inheritdoc/>
        public IList<string> SuffixList => _suffixList;

        /// <inheritdoc/>
        public string EmptyValue
        {
            get => _emptyValue;
            set => _emptyValue = value;
        }

        /// <inheritdoc/>
        public List<string> CustomFilterValues { get; set; }


        /// <inheritdoc/>
        public Logger Logger => _logger;


        /// <inheritdoc/>
        public string FileExtension
        {
            get => _fileExtension;
            set => _fileExtension = value;
        }

        /// <inheritdoc/>
        public virtual bool IsComputedAbsoluteLapNumber { get; }
        /// <summary>
        /// Reset to null at the start of Read and set there when validation fails or no header is
        /// found. Running out of open attempts does not set it.
        /// </summary>
        public string LastReadErrorMsg { get; private set; }

        #endregion

        #region Members

        protected char Separator => _separator;

        /// <summary>
        /// Current line number while reading a report file.
        /// </summary>
        protected int CurrentReadLineNumber { get; set; }

        /// <summary>
        /// Indicates for the channels header section if its fields are composed of 2 lines (like for Pi Toolbox report files) or not (like for RD or ATI report files)     
        /// </summary>
        protected virtual bool Has2LineHeader => true;
        #endregion


        /// <inheritdoc/>
        public virtual LapReportReadResult Read()
        {
            var lastRead = string.Empty;
            List<object[]> data = new List<object[]>();
            List<string> reportMessages = new List<string>();
            _rawLines.Clear();
            this.LastReadErrorMsg = null;
            // Validate
            if (string.IsNullOrEmpty(this.FilePath))
            {
                this.LastReadErrorMsg = "Path file invalid";
                reportMessages.Add(this.LastReadErrorMsg.Clone() as string);
                throw new ApplicationException("FileLapReportBase.Read: " + this.LastReadErrorMsg);
            }
            var fileInfo = new FileInfo(FilePath);
            if (!fileInfo.Exists)
            {
                this.LastReadErrorMsg = $"Unable to access file {this.FilePath}";
                reportMessages.Add(this.LastReadErrorMsg.Clone() as string);
                throw new ApplicationException($"FileLapReportBase.Read: {this.LastReadErrorMsg} ");
            }

            // The extension includes the dot, so a file named data.csv gives .CSV and matches the
            // default.
            if (fileInfo.Extension.ToUpperInvariant() != _fileExtension)
            {
                this.LastReadErrorMsg = "File format not supported";
                reportMessages.Add(this.LastReadErrorMsg.Clone() as string);
                throw new ApplicationException("FileLapReportBase.Read: " + this.LastReadErrorMsg);
            }

            // Open
            var nbAttempt = 0;
            // Allows up to 31 attempts one second apart. A null reader or any exception counts as
            // a failure, and after the 31st failure Read returns the empty data with a message
            // instead of throwing.
            var hasOpenSucceed = false;
            StreamReader sr = null;
            while (!hasOpenSucceed)
            {
                try
                {
                    sr = this.GetStreamReader();
                    hasOpenSucceed = sr != null;
                    if (sr == null)
                    {
                        nbAttempt++;
                        Thread.Sleep(1000);
                    }
                }
                catch
                {
                    nbAttempt++;
                    Thread.Sleep(1000);
                }

                if (nbAttempt > 30)
                {
                    reportMessages.Add($"Unable to open file {FilePath}.");
                    return new LapReportReadResult { Data = data, ReportMessages = reportMessages };
                }
            }

            // tabLine receives the one or two header rows produced by ReadChannelNameLine.
            // headersMap maps columns of a repeated header to columns of the first one.
            // maxNumColumn is the widest row seen so far and only grows.
            var tabLine = new List<object[]>();
            var header = false;
            Dictionary<int, int> headersMap = new Dictionary<int, int>();
            int maxNumColumn = 0;
            this.CurrentReadLineNumber = 0;
            bool errorChannelHeaderDetected = false;
            // Read dummy header
            this.ReadDummyHeader(sr);
            // Lines consumed by ReadDummyHeader never enter this list, so line numbers in report
            // messages count from the first line after them.
            List<string> lines = new List<string>();
            while (!sr.EndOfStream)
            {
                lines.Add(ReadLineFromStream(sr));
            }

            sr.Close();
            // From here CurrentReadLineNumber is an index into lines. It is shared with
            // ReadChannelNameLine and GetNextNotEmptyLine, which move it forward past the header
            // rows they consume.
            this.CurrentReadLineNumber = 0;

            while (this.CurrentReadLineNumber < lines.Count)
            {
                // Blank lines are skipped here but still counted by the cursor.
                lastRead = lines[this.CurrentReadLineNumber];
                if (!string.IsNullOrWhiteSpace(lastRead))
                {
                    // A line is handled as a channel header when no header has been read yet or
                    // when it contains a lap, run or known suffix name. ReadChannelNameLine then
                    // scans forward for a line carrying a lap name and reads it and the next
                    // non-empty line as the two header rows.
                    if (maxNumColumn == 0 ||
                        this.IsLineToIgnore(lastRead,
                            this.GetNextNotEmptyLineFromIndex(lines, this.CurrentReadLineNumber + 1)))
                    {
                        tabLine.Clear();
                        var channelNameHeaderReadResult =
                            this.ReadChannelNameLine(lines, ref lastRead, ref tabLine, ref maxNumColumn);
                        // Failure means no lap name was found before the end of the lines. Success
                        // with text means non-header lines were skipped before the header. Both
                        // raise the header error flag.
                        if (channelNameHeaderReadResult.IsFailure)
                        {
                            errorChannelHeaderDetected = true;
                            reportMessages.Add(channelNameHeaderReadResult.ErrorMsg);
                        }
                        else if (!string.IsNullOrWhiteSpace(channelNameHeaderReadResult.Value))
                        {
                            errorChannelHeaderDetected = true;
                            reportMessages.Add(channelNameHeaderReadResult.Value);
                        }

                        // Fewer than two rows is not a usable header pair. The cursor moves on,
                        // and this line is not parsed as data.
                        if (tabLine.Count < 2)
                        {
                            this.CurrentReadLineNumber++;
                            continue;
                        }

                        header = true;
                        // Both header rows are widened to maxNumColumn first, because
                        // AddMissingNames and UpdateHeadersMap index the second row with the first
                        // row's column numbers.
                        AdjustColumns(ref tabLine, maxNumColumn);
                        AddMissingNames(ref tabLine, maxNumColumn);
                        // The first header block becomes rows 0 and 1 of data. Any later block is
                        // merged into those rows and leaves headersMap pointing its columns at the
                        // first block's columns.
                        if (data.Count == 0)
                        {
                            data.AddRange(tabLine);
                        }
                        else
                        {
                            UpdateHeadersMap(ref data, ref tabLine, ref headersMap, ref maxNumColumn);
                        }
                    }
                    
                    // In single-lap mode a line is parsed only when no non-empty line follows it,
                    // so only the final line becomes a data row. After a header block, lastRead
                    // and the cursor refer to that block's second row.
                    if (!this._singleLap ||
                        string.IsNullOrWhiteSpace(this.GetNextNotEmptyLineFromIndex(lines, this.CurrentReadLineNumber + 1)))
                    {
                        // ReadLine returns false for an empty line or a row narrower than row 0;
                        // no alignment is done then.
                        var readLineResult = lastRead != null && this.ReadLine(lastRead, false, ref data, ref maxNumColumn);
                        if (readLineResult)
                        {
                            // Moves the new row's values into the first header's columns while a
                            // later header block is in effect. With a single header block,
                            // headersMap is empty and the row is left unchanged.
                            AlignData(ref data, data.Count - 1, ref headersMap);

                        }
                    }
                }

                this.CurrentReadLineNumber++;
            }

            // Rows narrower than the merged header are padded with nulls before the format hook
            // and the lap check run. GetLapIndex still reads rows 0 and 1 as the two header rows,
            // because AddSuffix merges them only afterwards.
            FillMissingData(ref data);
            // Post process data
            PostProcessData(ref data);
            // A missing lap column only adds a message; the data is still returned.
            var checkCurrentLapResult = CheckLapsNumber(ref data);
            if (checkCurrentLapResult.IsFailure)
            {
                reportMessages.Add(checkCurrentLapResult.ErrorMsg);
            }

            // Add Suffix
            this.AddSuffix(ref data);

            // Check content
            if (!header)
            {
                // Reached when no line produced a two-row header.
                errorChannelHeaderDetected = true;
                this.LastReadErrorMsg = "No header columns found in file.";
                reportMessages.Add(LastReadErrorMsg.Clone() as string);
            }

            return new LapReportReadResult
            {
                Data = data,
                ReportMessages = reportMessages,
                ErrorChannelHeaderDetected = errorChannelHeaderDetected
            };
        }

        /// <summary>
        /// Write the lap file.
        /// </summary>
        /// <param name="mainHeader">Track description</param>
        /// <param name="data">Lap channel values</param>
        /// <returns>True : The write has succeed</returns>
        public bool Write(List<object[]> mainHeader, List<object[]> data)
        {
            if (string.IsNullOrEmpty(this.FilePath))
            {
                throw new ApplicationException("FileLapReportBase.Write: Path file invalid");
            }

            // Unlike Read, the file need not exist beforehand.
            var fileInfo = new FileInfo(this.FilePath);
            if (fileInfo.Extension.ToUpperInvariant() != _fileExtension)
            {
                throw new ApplicationException("FileLapReportBase.Write: file format not supported");
            }

            // Open
            var nbAttempt = 0;
            // Allows up to four attempts one second apart. After the fourth failure Write returns
            // false without writing anything.
            var hasOpenSucceed = false;
            StreamWriter sw = null;
            while (!hasOpenSucceed)
            {
                try
                {
                    // append is false, so an existing file is overwritten.
                    sw = new StreamWriter(this.FilePath, false, StringTools.DefaultWindowsEncoding);
                    hasOpenSucceed = true;
                }
                catch
                {
                    nbAttempt++;
                    Thread.Sleep(1000);
                }

                if (nbAttempt > 3)
                {
                    return false;
                }
            }

            foreach (var line in mainHeader)
            {
                // Each row is joined with the current separator and ends with one more. Cells are
                // written through ToString, so doubles and dates use the current culture's format
                // and null cells become empty.
                sw.WriteLine(string.Join(this._separator.ToString(), line.Select(x => x)) + this._separator);
            }

            if (data.Count > 0)
            {
                var firstRow = string.Empty;
                var secondRow = string.Empty;
                // Row 0 is the joined header produced by AddSuffix, and each name is split at its
                // last underscore back into two header rows. Speed_Kph(0) gives Speed and Kph(0).
                // A name with no underscore after its first character stays whole in the first
                // row. A non-text cell gives two empty cells.
                foreach (var header in data[0])
                {
                    var header1 = header as string;
                    string part1 = string.Empty;
                    string part2 = string.Empty;

                    if (header1 != null)
                    {
                        var index = header1.LastIndexOf("_", StringComparison.Ordinal);
                        if (index > 0)
                        {
                            part1 = header1.Substring(0, index);
                            part2 = header1.Substring(index + 1);
                        }
                        else
                        {
                            part1 = header1;
                        }
                    }

                    firstRow += part1 + this._separator;
                    secondRow += part2 + this._separator;
                }

                sw.WriteLine(firstRow);
                sw.WriteLine(secondRow);
            }


            // Starts at 1 because row 0 was already written as the two header rows above.
            for (var counter = 1; counter < data.Count; counter++)
            {
                var line = data[counter];
                sw.WriteLine(string.Join(this._separator.ToString(), line.Select(x => x)) + this._separator);
            }

            sw.Close();
            return true;
        }

        /// <summary>
        /// Asked by ReadChannelNameLine whether skipped lines before a header should be reported;
        /// the base always says yes. It receives the 1-based number of the first skipped line and
        /// the 0-based index of the header line.
        /// </summary>
        protected virtual bool IsRelevantError(int startlineNumber, int currentReadLineNumber)
        {
            return true;
        }

        /// <summary>
        /// If needed, read a dummy header specific to report file format. 
        /// </summary>
        /// <param name="sr"></param>
        protected virtual void ReadDummyHeader(StreamReader sr)
        {
        }


        /// <summary>
        /// Returns true when the line should start a new channel header. That happens when a cell,
        /// with underscores removed, equals a lap or run name. When suffixes are configured, it
        /// also happens when a cell joined with the cell below it in nextLine matches, or when that
        /// lower cell is itself in SuffixList. Any exception also counts as a header.
        /// </summary>
        protected virtual bool IsLineToIgnore(string aline, string nextLine)
        {
            bool ret = false;
            try
            {
                List<object[]> currentLine = new List<object[]>();
                List<object[]> nextLineChannels = new List<object[]>();
                int maxNumberColumn = 0;
                bool headerSuffixPossible = !_suffixList.IsNullOrEmpty();
                // Parsed into a throwaway list with its own column count, so the caller's data and
                // maxNumColumn are untouched. Numeric cells are compared by the text of the parsed
                // value.
                ReadLine(aline, false, ref currentLine, ref maxNumberColumn);
                if (currentLine != null && currentLine.Count > 0)
                {
                    string[] validLapMarkers = this.TrackLapNames.Select((t) => t.Replace("_", string.Empty)).ToArray();
                    string[] validRunMarkers = this.TrackRunNames.Select((t) => t.Replace("_", string.Empty)).ToArray();
                    if (headerSuffixPossible && !string.IsNullOrWhiteSpace(nextLine))
                    {
                        int maxNumberColumn2 = 0;
                        ReadLine(nextLine, false, ref nextLineChannels, ref maxNumberColumn2);
                    }

                    var potentialLapMarker = new HashSet<string>();
                    var suffixName = new HashSet<string>();
                    for (int i = 0; i < currentLine[0].Length; i++)
                    {
                        string value1 = currentLine[0][i] == null ? string.Empty : currentLine[0][i].ToString();
                        value1 = value1.Replace("_", string.Empty);
                        if (!string.IsNullOrWhiteSpace(value1))
                        {
                            potentialLapMarker.Add(value1);
                        }

                        // Column i of the next line pairs with column i of this line; for example,
                        // Lap over Number yields the candidate LapNumber.
                        if (headerSuffixPossible && nextLineChannels.Count > 0 &&
                            nextLineChannels[0] != null &&
                            i < nextLineChannels[0].Length)
                        {
                            string value2 = nextLineChannels[0][i] == null ? string.Empty : nextLineChannels[0][i].ToString();
                            if (!string.IsNullOrWhiteSpace(value2))
                            {
                                value1 = (value1 + value2).Replace("_", string.Empty);
                                potentialLapMarker.Add(value1);
                                if (!this.SuffixList.IsNullOrEmpty())
                                {
                                    suffixName.Add(value2);
                                }
                            }
                        }
                    }

                    foreach (var item in potentialLapMarker)
                    {
                        // Comparison ignores case, and both sides have their underscores removed,
                        // so a header cell ENG_LAP_NO matches a listed ENGLAPNO or ENG_LAP_NO.
                        if (validLapMarkers.Contains(item, StringComparer.InvariantCultureIgnoreCase) ||
                            validRunMarkers.Contains(item, StringComparer.InvariantCultureIgnoreCase))
                        {
                            ret = true;
                            break;
                        }
                    }

                    if (ret == false && headerSuffixPossible)
                    {
                        foreach (var item in suffixName)
                        {
                            // Only reached when no lap or run name matched. Here a sub-name found
                            // in SuffixList, ignoring case, is enough.
                            if (this.SuffixList.Contains(item, StringComparer.InvariantCultureIgnoreCase))
                            {
                                ret = true;
                                break;
                            }
                        }
                    }
                }
            }
                catch (Exception)
                {
                    // ignored
                    return true;
                }

                return ret;
        }


        /// <summary>
        /// Add missing name line : copy text of previous column when the current is empty text and
        /// a 2nd line of name has been fulfilled.
        /// </summary>
        /// <param name="data">This list contains one or two object array which are file lines.</param>
        /// <param name="maxNumColumn">Number of different columns in lines</param>
        protected virtual void AddMissingNames(ref List<object[]> data, int maxNumColumn)
        {
            // header line, content line
            if (data.Count > 1 && data[0].Length != 0)
            {
                string previousCellFilled = string.Empty;
                if (data[0][0] is string)
                {
                    previousCellFilled = (string)data[0][0];
                }

                // For example, row 0 Time,,Speed over row 1 Sec,Abs,Kph becomes Time,Time,Speed,
                // so a name spanning several sub-columns is repeated in each one. A first-row cell
                // parsed as a number or date is not a string, so it neither receives nor supplies
                // a name.
                for (int i = 1; i < data[0].Length; i++)
                {
                    string cell1 = data[0][i] as string;
                    string cell2 = data[1][i] as string;
                    if (string.IsNullOrEmpty(cell1) && !string.IsNullOrEmpty(cell2))
                    {
                        data[0][i] = previousCellFilled;
                    }
                    else if (cell1 != null)
                    {
                        previousCellFilled = cell1;
                    }
                }
            }
        }

        /// <summary>
        /// Reads a line and apply applicable filters.
        /// </summary>
        /// <param name="tabLine"></param>
        /// <param name="isHeader"></param>
        /// <returns></returns>
        protected virtual object[] ApplyCustomFilter(object[] tabLine, bool isHeader)
        {
            // The base returns the row unchanged. A derived filter that returns a row shorter than
            // data[0] makes ReadLine reject it.
            return tabLine;
        }

        /// <summary>
        /// Check content of 2nd line
        /// </summary>
        /// <param name="data">This list contains one or two object array which are file lines.</param>
        /// <param name="maxNumColumn">Number of different columns in lines</param>
        protected virtual void CheckChannelNameSecondLine(ref List<object[]> data, ref int maxNumColumn)
        {
        }

        /// <summary>
        /// Add suffix to names
        /// </summary>
        /// <param name="data">This list contains one or two object array which are file lines.</param>
        protected virtual void AddSuffix(ref List<object[]> data)
        {
            // header line, content line
            if (data.Count > 1)
            {
                // Each text name in row 0 becomes name_suffix. The suffix is the text in row 1, or
                // None plus the three-digit column index when row 1 has no text there. For
                // example, Speed over Kph gives Speed_Kph(0), Speed over Kph(2) gives
                // Speed_Kph(2), and column 4 with no second name gives Speed_None004.
                for (int i = 0; i < data[0].Length; i++)
                {
                    string cell1 = data[0][i] as string;
                    if (cell1 != null)
                    {
                        string suffix = "None" + i.ToString("000");
                        if (data[1].Length > i && data[1][i] is string)
                        {
                            suffix = (string)data[1][i];
                        }

                        string suffixUpper = suffix.ToUpperInvariant();
                        // This Contains is a plain case-sensitive match against the upper-cased
                        // suffix, so list entries must be stored in upper case to be recognised
                        // here.
                        if (!this.SuffixList.Contains(suffixUpper) && !suffixUpper.StartsWith("NONE") &&
                                                                   !suffix.EndsWith(")"))
                        {
                            suffix += "(0)"; // Channel without suffix are considered with header (0)
                        }

                        data[0][i] = cell1 + "_" + suffix;
                    }
                }

                // Row 1 is dropped, so afterwards data holds one header row followed by the data
                // rows. Write splits that header back into two rows.
                data.RemoveAt(1);
            }
        }

        /// <summary>
        /// Used by Read's open loop; returning null counts as a failed attempt and is retried.
        /// </summary>
        protected virtual StreamReader GetStreamReader()
        {
            return new StreamReader(FilePath, StringTools.DefaultWindowsEncoding);
        }

        protected virtual string ReadLineFromStream(StreamReader sr)
        {
            return sr.ReadLine();
        }

        /// <summary>
        /// Called with 1 or 2 for the first or second header row before the row is split, and may
        /// rewrite the line in place.
        /// </summary>
        protected virtual void PreProcessHeaderLine(int headerLineNumber, ref string line)
        {
        }

        /// <summary>
        /// Post process data
        /// </summary>
        /// <param name="data"></param>
        protected virtual void PostProcessData(ref List<object[]> data)
        {
        }

        /// <summary>
        /// Returns the first column whose row-0 name, or row-0_row-1 name when row 1 has text
        /// there, equals a TrackLapNames entry ignoring case; otherwise it returns -1. Underscores
        /// are kept here, so GPS over LapNumber matches an entry GPS_LapNumber but not
        /// GPSLapNumber.
        /// </summary>
        protected virtual void GetLapIndex(ref List<object[]> data, out int lapIndex)
        {
            lapIndex = -1;
            if (data.Count > 0)
            {
                var firstHeaderLine = data[0];
                object[] secondHeaderLine = null;
                if (data.Count > 1)
                {
                    secondHeaderLine = data[1];
                }

                for (int i = 0; i < firstHeaderLine.Length; i++)
                {
                    string value1 = firstHeaderLine[i] as string;
                    if (value1 != null)
                    {
                        string fullName = null;
                        if (secondHeaderLine != null && secondHeaderLine.Length > i)
                        {
                            string value2 = secondHeaderLine[i] as string;
                            if (!string.IsNullOrWhiteSpace(value2))
                            {
                                fullName = value1 + "_" + value2;
                            }
                        }

                        foreach (var lapMarker in this.TrackLapNames)
                        {
                            if (value1.Equals(lapMarker, StringComparison.InvariantCultureIgnoreCase))
                            {
                                lapIndex = i;
                                return;
                            }

                            if (string.IsNullOrWhiteSpace(fullName) == false &&
                                fullName.Equals(lapMarker, StringComparison.InvariantCultureIgnoreCase))
                            {
                                lapIndex = i;
                                return;
                            }
                        }
                    }
                }
            }
        }

        #region Private Helpers

        /// <summary>
        /// Scans from the current line for the first line with at least two cells in which a cell,
        /// or a cell joined with the one below it, matches a lap name once underscores are removed.
        /// That line and the next non-empty one are parsed into data as the two header rows,
        /// leaving the cursor on the second. It fails when the lines run out without a match.
        /// </summary>
        private Result<string> ReadChannelNameLine(List<string> lines,
            ref string aLine, ref List<object[]> data, ref int maxNumColumn)
        {
            var channelHeaderFound = false;
            var lineChannelStartNumber = this.CurrentReadLineNumber + 1;

            // Only attempt to read lap markers (GPSLapNumberCount, ENG_LAP_NO) if suffixes exist (TrackLab uses This sub header)
            // otherwise this attempt will result in reading data assumed from Driver or Equipe headers in those cases
            var suffixesExist = !this._suffixList.IsNullOrEmpty();
            var channelHeaderErrorMsg = string.Empty;

            if (!lines.IsNullOrEmpty())
            {
                string[] validLapMarkers = this.TrackLapNames.Select((t) => t.Replace("_", string.Empty)).ToArray();

                while (this.CurrentReadLineNumber < lines.Count && !channelHeaderFound)
                {
                    // Auto detect separator
                    AutoDetectSeparator(aLine);
                    // The separator is chosen for each candidate line before trimming, so after a
                    // match the separator in force is the header line's own.
                    aLine = aLine.TrimEnd(this._separator);
                    PreProcessHeaderLine(1, ref aLine);

                    var potentialChannels = aLine.Split(this._separator);
                    string[] secondLineChannels = null;
                    // The second row is only peeked at; the cursor does not move.
                    if (suffixesExist)
                    {
                        var nextLine = this.GetNextNotEmptyLineFromIndex(lines, this.CurrentReadLineNumber + 1);
                        if (!string.IsNullOrWhiteSpace(nextLine))
                        {
                            nextLine = nextLine.TrimEnd(this._separator);
                            PreProcessHeaderLine(2, ref nextLine);
                            secondLineChannels = nextLine.Split(this._separator);
                        }
                    }

                    // A line with a single cell cannot be a header, so the scan moves on to the
                    // next non-empty line.
                    if (potentialChannels.Length > 1)
                    {
                        var potentialLapMarker = new HashSet<string>();
                        for (var i = 0; i < potentialChannels.Length; i++)
                        {
                            var trackedChannelString = potentialChannels[i] ?? string.Empty;
                            trackedChannelString = trackedChannelString.Replace("_", string.Empty);
                            if (!string.IsNullOrWhiteSpace(trackedChannelString))
                            {
                                potentialLapMarker.Add(trackedChannelString);
                            }

                            if (suffixesExist && secondLineChannels != null && secondLineChannels.Length > i)
                            {
                                trackedChannelString =
                                    (trackedChannelString + (secondLineChannels[i] ?? string.Empty))
                                    .Replace("_", string.Empty);
                                if (!string.IsNullOrWhiteSpace(trackedChannelString))
                                {
                                    potentialLapMarker.Add(trackedChannelString);
                                }
                            }
                        }

                        foreach (var potentialTrackLap in potentialLapMarker)
                        {
                            if (validLapMarkers.Any(x =>
                                    x.Equals(potentialTrackLap, StringComparison.InvariantCultureIgnoreCase)))
                            {
                                channelHeaderFound = true;
                                // True only when the header is not the first line inspected.
                                if (this.CurrentReadLineNumber + 1 > lineChannelStartNumber
                                    && IsRelevantError(lineChannelStartNumber, this.CurrentReadLineNumber))
                                {
                                    channelHeaderErrorMsg =
                                        $"The mandatory channel \"Absolute lap number\" has not been found between lines {lineChannelStartNumber} and {this.CurrentReadLineNumber}. The data has been ignored.";
                                }

                                this.ReadLine(aLine, true, ref data, ref maxNumColumn);
                                aLine = this.GetNextNotEmptyLine(lines);
                                // With no second row the block has a single row, and Read discards
                                // it.
                                if (string.IsNullOrWhiteSpace(aLine))
                                {
                                    break;
                                }

                                // Pour traiter 2e ligne 'Ligne de groupe de plage de caneaux' de RD et ATI
                                PreProcessHeaderLine(2, ref aLine);
                                // The second row counts as a header only when Has2LineHeader is
                                // true, and that flag matters only to ApplyCustomFilter.
                                this.ReadLine(aLine, this.Has2LineHeader, ref data, ref maxNumColumn);
                                CheckChannelNameSecondLine(ref data, ref maxNumColumn);
                                break;
                            }
                        }
                    }

                    // Moves the cursor to the next non-empty line. At the end of lines the cursor
                    // reaches lines.Count and the while condition stops the scan.
                    aLine = GetNextNotEmptyLine(lines);
                }
            }

            if (!channelHeaderFound)
            {
                return Result.Fail<string>(
                    $"The mandatory channel \"Absolute lap number\" has not been found between lines {lineChannelStartNumber} and {this.CurrentReadLineNumber}. The data has been ignored.");
            }

            return Result.Ok<string>(channelHeaderErrorMsg);
        }

        /// <summary>
        /// Advances the shared cursor by at least one and returns the first non-blank line from
        /// there. When the lines run out, the cursor ends at lines.Count and the result is empty or
        /// the last blank line read.
        /// </summary>
        private string GetNextNotEmptyLine(List<string> lines)
        {
            if (lines.IsNullOrEmpty())
                return string.Empty;

            string ret = null;
            do
            {
                this.CurrentReadLineNumber++;
                if (this.CurrentReadLineNumber < lines.Count)
                {
                    ret = lines[this.CurrentReadLineNumber];
                }
            } while (this.CurrentReadLineNumber < lines.Count && string.IsNullOrWhiteSpace(ret));

            return ret ?? string.Empty;
        }

        /// <summary>
        /// Peeks ahead without moving the cursor, and gives the same end-of-list result as
        /// GetNextNotEmptyLine.
        /// </summary>
        private string GetNextNotEmptyLineFromIndex(List<string> lines, int startIndex)
        {
            if (lines.IsNullOrEmpty())
                return string.Empty;

            string ret = null;
            while (startIndex < lines.Count && string.IsNullOrWhiteSpace(ret))
            {
                ret = lines[startIndex++];
            }

            return ret ?? string.Empty;
        }

        /// <summary>
        /// Read a line of a Report file
        /// </summary>
        /// <param name="aLine">Line to read</param>
        /// <param name="isHeader">Line is header or not </param>
        /// <param name="data">Lines read, even the already read ones.</param>
        /// <param name="maxNumColumn">Number of different columns in lines</param>
        /// <returns>True if read succeed</returns>
        private bool ReadLine(string aLine, bool isHeader, ref List<object[]> data, ref int maxNumColumn)
        {
            // Trailing separators are dropped first, so a;b;; gives two cells and a line of only
            // separators returns false.
            aLine = aLine.TrimEnd(this._separator);
            if (aLine.IsNullOrEmpty())
                return false;
            
            var tabStr = aLine.Split(this._separator);
            // Each row is as wide as the widest row seen through this maxNumColumn. Cells past the
            // end of a shorter line stay null, and earlier rows are never wider than this one.
            maxNumColumn = Math.Max(maxNumColumn, tabStr.Length);
            object[] result = new object[maxNumColumn];
            for (int i = 0; i < tabStr.Length; i++)
            {
                bool isTimeSpan = false, isDateTime = false;
                if (!string.IsNullOrEmpty(tabStr[i]))
                {
                    // Decimal commas become dots, so 12,5 parses as 12.5; text cells keep the
                    // replacement too.
                    var chaine = tabStr[i].Replace(',', '.');
                    if (chaine.Contains(":") && chaine.Contains("."))
                    {
                        // A value with one colon and a dot is read as a lap time. For example,
                        // 1:23.456 becomes 00:1:23.456, which is one minute and 23.456 seconds.
                        if (chaine.Count(c => c == ':') == 1)
                        {
                            chaine = "00:" + chaine;
                        }

                        isTimeSpan = true;
                    }
                    else if (chaine.Contains(":") && !chaine.Contains("/"))
                    {
                        isDateTime = true;
                    }

                    // The order matters. An invariant-culture number wins first, and a time span
                    // is kept only for the lap-time form above. Next comes a date-time parsed with
                    // the current culture, and otherwise the cell stays text, or null when it
                    // equals EmptyValue.
                    if (Double.TryParse(chaine, NumberStyles.Float, CultureInfo.InvariantCulture, out double resultD))
                        result[i] = resultD;
                    else if (TimeSpan.TryParse(chaine, out TimeSpan resultTs) && isTimeSpan)
                        result[i] = resultTs;
                    else if (DateTime.TryParse(chaine, out DateTime resultDt))
                    {
                        // Colon values without a slash are treated as times of day; a parsed year
                        // below 2000 has 2000 added, so year 24 becomes 2024.
                        if (isDateTime && resultDt.Year < 2000)
                        {
                            resultDt = resultDt.AddYears(2000);
                        }

                        result[i] = resultDt;
                    }
                    else
                    {
                        if (chaine == this.EmptyValue)
                        {
                            result[i] = null;
                        }
                        else
                        {
                            result[i] = chaine;
                        }
                    }
                }
                else
                {
                    result[i] = null;
                }
            }

            result = ApplyCustomFilter(result, isHeader);

            // The row is added only when it is at least as wide as row 0.
            if (data != null && (data.Count == 0 || (data.Count > 0 && data[0].Length <= result.Length)))
            {
                data.Add(result);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks lap number consistency
        /// </summary>
        /// <param name="data">Data read</param>
        /// <returns>True when the validity check has succeed</returns>
        private Result CheckLapsNumber(ref List<object[]> data)
        {
            int lapIndex;
            this.GetLapIndex(ref data, out lapIndex);

            // Returns a failure without touching data when no lap column is found.
            if (lapIndex == -1)
            {
                return Result.Fail("Unable to check the lap number consistency.");
            }

            var previousLap = double.NaN;
            var toRemoveData = new List<int>();
            // Starts at 1, the second header row, whose lap cell is normally text and skipped.
            // Only rows holding a double in the lap column take part. Each is compared with the
            // nearest earlier such row and with the row directly after it.
            for (var i = 1; i < data.Count; i++)
            {
                var lineData = data[i];
                if (lineData.Length <= lapIndex || !(lineData[lapIndex] is double))
                {
                    continue;
                }
                // read current lap number
                var currentLap = (double)lineData[lapIndex];
                
                // read next lap number
                var nextLap = double.NaN;
                if (i < data.Count - 1)
                {
                    var nextLineData = data[i + 1];
                    if (nextLineData.Length > lapIndex && nextLineData[lapIndex] is double)
                    {
                        nextLap = (double)nextLineData[lapIndex];
                    }
                }

                // validate the previous one if previous line as lap number
                if (!double.IsNaN(previousLap))
                    CheckLap(ref lineData, currentLap, previousLap, nextLap, ref toRemoveData, i, lapIndex);

                // memorize last line's lap number
                previousLap = (double)lineData[lapIndex];
            }

            // remove lines pointed as wrong
            // first : in a reverse order list
            for (var i = toRemoveData.Count - 1; i >= 0; i--)
            {
                // Marked rows are set to null first and then removed in a single compaction pass,
                // so the recorded indices stay valid while marking.
                var current = toRemoveData[i];
                data[current] = null;
            }

            // and now remove all null entries
            for (var i = 0; i < data.Count;)
            {
                if (data[i] == null)
                {
                    data.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            return Result.Ok();
        }

        /// <summary>
        /// A row is left alone when its lap is exactly one more than the previous lap. Otherwise,
        /// with a previous lap of 3: a next lap of 5 rewrites this row's lap to 4, a next lap of 4
        /// drops this row, and any other value keeps it. With no numeric next lap, the row is
        /// dropped. The caller then uses this row's lap as the next previous lap, whether it was
        /// rewritten or dropped.
        /// </summary>
        private void CheckLap(ref object[] lineData, double currentLap, double previousLap, double nextLap,
            ref List<int> toRemoveLines, int index, int lapIndex)
        {
            // calculate diff between current line and previous line
            var diff = currentLap - previousLap;
            // calculate diff between next line and previous line (not usable if this is the last one)
            var diffNextLap = nextLap - previousLap;
            var nextLapAvail = !double.IsNaN(nextLap);
            if (diff != 1) // detect an error on current line check of line before is needed
            {
                if (nextLapAvail) // next line has a valid lap number
                {
                    if (diffNextLap == 2) // hope only my current line is wrong. Can repair it.  
                    {
                        //repair an incoherent lap number
                        lineData[lapIndex] = previousLap + 1;
                        return;
                    }

                    if (diffNextLap == 1) // seems that the previous line has been corrupted.
                    {
                        _logger.Warn("Lap number {0} seens to be incoherent. It has been ignored.",
                            currentLap);
                        toRemoveLines.Add(index);
                        return;
                    }
                }
                else // If I am the last lap number...
                {
                    _logger.Warn("Lap number {0} seens to be incoherent. It has been ignored.",
                        currentLap);
                    toRemoveLines.Add(index);
                }
            }
        }


        /// <summary>
        /// Auto detect separator and update Separator property
        /// </summary>
        /// <param name="line">Line to check</param>
        private void AutoDetectSeparator(string line)
        {
            // Picks whichever of comma and semicolon splits the line into more pieces, and
            // semicolon on a tie; a,b;c gives 2 against 2 and keeps semicolon.
            string[] vLine1 = line.Split(',');
            string[] vLine2 = line.Split(';');

            if (vLine1.Length > vLine2.Length)
            {
                this._separator = ',';
            }
            else
            {
                this._separator = ';';
            }
        }

        /// <summary>
        /// Adjust the lines to have the same number of columns
        /// </summary>
        /// <param name="data"></param>
        /// <param name="maxNumColumn"></param>
        private void AdjustColumns(ref List<object[]> data, int maxNumColumn)
        {
            // Expects exactly the two header rows. When either is narrower, both are replaced by
            // arrays of maxNumColumn cells, with the missing cells null.
            if (data[0].Length < maxNumColumn || data[1].Length < maxNumColumn)
            {
                // alignements sur le nombre de colonnes de header
                object[] objDummy = new object[maxNumColumn];
                data[0].CopyTo(objDummy, 0);
                data[0] = objDummy;
                objDummy = new object[maxNumColumn];
                data[1].CopyTo(objDummy, 0);
                data[1] = objDummy;
            }
        }

        private void UpdateHeadersMap(ref List<object[]> data, ref List<object[]> headers,
            ref Dictionary<int, int> headersMap, ref int maxNumColumn)
        {
            // Precédence : 1er groupe de canaux des 2ers sous-lignes de en-tête étant un groupe 'Time'

            // Canaux d'entête déclarés en double (dans les 2er sous-lignes d'entête) 
            //  Exemple : en-tête initiale avec 'Time_Sec' en colonne 0, 'Time_Abs' colonne 10.
            //  En-tête suivante avec 'Time_Sec' en colonne3, 'Time_Abs' colonne 40 

            headersMap.Clear();
            // For each column of the new header with a value in both rows, finds the first stored
            // column with the same name and sub-name compared as text. Unmatched columns are
            // appended to the stored header one at a time, and maxNumColumn grows to match. A
            // column with null in either row gets no entry, so AlignData drops its values.
            for (int h = 0; h < headers[0].Length; h++)
            {
                // A header cell parsed as a number or a date is compared by its text.
                string name = headers[0][h]?.ToString();
                string channel = headers[1][h]?.ToString();
                if (name != null && channel != null)
                {
                    bool strFound = false;
                    int j;
                    for (j = 0; j < data[0].Length; j++)
                    {
                        if (name.Equals(data[0][j]?.ToString()) && channel.Equals(data[1][j]?.ToString()))
                        {
                            strFound = true;
                            break;
                        }
                    }

                    if (strFound)
                    {
                        headersMap.Add(h, j);
                    }
                    else
                    {
                        // Ajout du nouveau canal en double dans les entêtes initiaux à la fin
                        int targetIndex = data[0].Length + 1;
                        // For example, a stored header of 10 columns gains an 11th at index 10.
                        // Earlier data rows stay 10 wide until FillMissingData pads them.
                        object[] objTmp = new object[targetIndex];
                        data[0].CopyTo(objTmp, 0);
                        data[0] = objTmp;
                        data[0][targetIndex - 1] = name;
                        objTmp = new object[targetIndex];
                        data[1].CopyTo(objTmp, 0);
                        data[1] = objTmp;
                        data[1][targetIndex - 1] = channel;

                        headersMap.Add(h, targetIndex - 1);
                        maxNumColumn = Math.Max(maxNumColumn, targetIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Alignement du flux de données en tenant compte de l'évolution de l'en-tête
        /// </summary>
        /// <param name="data"></param>
        /// <param name="index"></param>
        /// <param name="headersMap"></param>
        private void AlignData(ref List<object[]> data, int index, ref Dictionary<int, int> headersMap)
        {
            // On peut le faire car le nombre de colonnes, ou leur ordre, changent d'une page d'acquisition à l'autre
            // d'où l'intéré de l'évolution de la méthode AddMissingNames pour compléter les la 1ere sous-ligne d'announce du header.
            if (headersMap.Count == 0)
                return;
            // Rebuilds the row at the same length with every cell cleared, then copies each mapped
            // cell to the stored header's column. With Time_Sec now at column 3 but originally at
            // column 0, the value at 3 moves to 0. ReadLine sized the row with the grown
            // maxNumColumn, so every target index fits.
            object[] objTmp = new object[data[index].Length];
            data[index].CopyTo(objTmp, 0);
            data[index] = new object[objTmp.Length];
            foreach (var map in headersMap)
            {
                // remappage des données en tenant compte de l'évolution du nombre de colonnes en sortie
                data[index][map.Value] = objTmp[map.Key];
            }
        }

        /// <summary>
        /// Alignement du flux de données en tenant compte de l'évolution de l'en-tête
        /// </summary>
        /// <param name="data"></param>
        private void FillMissingData(ref List<object[]> data)
        {
            if (data.Count > 1)
            {
                // Pads every data row narrower than the stored header with trailing nulls, so rows
                // read before a later header added columns line up with it; wider rows are left as
                // they are.
                var nbChannels = data[0].Length;
                for (int i = 1; i < data.Count; i++)
                {
                    if (data[i].Length < nbChannels)
                    {
                        object[] objTmp = new object[nbChannels];
                        data[i].CopyTo(objTmp, 0);
                        data[i] = objTmp;
                    }
                }
            }
        }


        #endregion
    }
}
