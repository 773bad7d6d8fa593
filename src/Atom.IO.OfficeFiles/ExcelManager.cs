using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace Atom.IO.OfficeFiles
{
    /// <summary>
    /// Class that manages read/write excel file
    /// </summary>
    [Obsolete]
    public class ExcelManager
    {
        private _Workbook _activeWorkbook;
        private _Worksheet _activeSheet;
        private Microsoft.Office.Interop.Excel.Application _excelApp;
        private string _filePath;
        private bool _excelVisible;
        private bool _excelWasVisible;
        private bool _workBookWasVisible;
        private CultureInfo _culture;

        #region Properties

        /// <summary>
        /// Contructor
        /// </summary>
        public ExcelManager()
        {
            _excelVisible = true;
        }

        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="excelVisible">Excel visible if true, otherwise hidden</param>
        public ExcelManager(bool excelVisible)
        {
            _excelVisible = excelVisible;
        }

        /// <summary>
        /// Gets or sets the active sheet name.
        /// </summary>
        /// <value>The active sheet name.</value>
        public string ActiveSheetName
        {
            get {
                if (_activeSheet == null)
                {
                    return null;
                }

                return _activeSheet.Name;
            }

            set { _activeSheet.Name = value; }
        }

        /// <summary>
        /// Gets the nb lines active sheet.
        /// </summary>
        /// <value>The nb row active sheet.</value>
        public int NextRowAvailable
        {
            get
            {
                if (_activeSheet != null)
                {
                    return _activeSheet.UsedRange.Rows.Count;
                }

                return -1;
            }
        }

        /// <summary>
        /// Gets the filename.
        /// </summary>
        /// <value>The filename.</value>
        public string FilePath
        {
            get { return _filePath; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is edit mode.
        /// </summary>
        /// <value><c>true</c> if this instance is edit mode; otherwise, <c>false</c>.</value>
        public bool IsEditMode
        {
            get
            {
                if (_excelApp != null)
                {
                    try
                    {
                        // Setting Interactive fails while the user is editing a cell, so a thrown
                        // exception is read as edit mode. On success this leaves Interactive false
                        // as a side effect, so any caller that reads this property also locks user
                        // input.
                        _excelApp.Interactive = false;
                    }
                    catch(Exception)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Determines whether [is excel installed].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is excel installed]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsExcelInstalled()
        {
            return Registry.ClassesRoot.OpenSubKey("Excel.Application") != null;
        }

        /// <summary>
        /// Sets the active sheet.
        /// </summary>
        /// <param name="sheetName">Name of the sheet.</param>
        /// <returns>true, if succeed</returns>
        public bool SetActiveSheet(string sheetName)
        {
            _activeSheet = GetWorksheet(sheetName);
            return _activeSheet != null;
        }

        /// <summary>
        /// Opens the specified excel file
        /// </summary>
        /// <param name="filePath">Path to excel file</param>
        /// <param name="readOnly">read only file</param>
        /// <returns>true if open succeed, otherwise false</returns>
        public bool Open(string filePath, bool readOnly, bool disableMacro = false)
        {
            return Open(filePath, null, readOnly, disableMacro);
        }

        /// <summary>
        /// Opens the specified Excel file.
        /// </summary>
        /// <param name="filePath">Path to Excel file.</param>
        /// <param name="sheetName">The sheet name to load in memory.</param>
        /// <param name="readOnly">True for read only file.</param>
        /// <returns>True if open succeed; otherwise false.</returns>
        /// <exception cref="System.IO.FileNotFoundException"></exception>
        public bool Open(string filePath, string sheetName, bool readOnly, bool disableMacro = false)
        {
            #region Controls

            // check if the specified file really exist
            var fileInfo = new FileInfo(filePath);

            if (!fileInfo.Exists)
            {
                throw new FileNotFoundException(filePath);
            }

            #endregion

            _filePath = filePath;

            // this line has been added because this culture
            // for getting data from excel
            _culture = Thread.CurrentThread.CurrentCulture;
            // The thread culture is switched to en-US before any call into Excel and saved so
            // Close can restore it. Every Open must be paired with Close, or the caller's thread
            // keeps en-US.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

            // if sheet is open only in read mode
            if (readOnly)
            {
                // opens excel file in read only mode
                if (_excelApp == null)
                {
                    // Excel application
                    var t = Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"));
                    _excelApp = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(t);
                }

                _excelApp.AskToUpdateLinks = false;

                if (disableMacro)
                {
                    _excelApp.EnableEvents = false;
                }

                // The third argument opens the workbook read-only. Link update prompts, and
                // optionally events, are turned off only around this call and are then set back to
                // true whatever their prior values were.
                _activeWorkbook = _excelApp.Workbooks.Open(filePath, Type.Missing, true, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                if (disableMacro)
                {
                    _excelApp.EnableEvents = true;
                }

                _excelApp.AskToUpdateLinks = true;
            }
            else
            {
                // allows opens excel file in edit mode
                if (!SetExcelAppByMoniker(filePath))
                {
                    Thread.CurrentThread.CurrentCulture = _culture;
                    return false;
                }
            }

            // Work only proceeds once the user has left cell editing. On Cancel the file is closed
            // and Open returns false, with the culture already restored by Close.
            if (!ExitEditMode(false))
            {
                Close(false);
                return false;
            }

            // Locks user input in Excel for as long as this manager works on the file; Close sets
            // it back to true.
            _excelApp.Interactive = false;

            // memorize excel app visible flag
            _excelWasVisible = _excelApp.Visible;

            // memorize workbook visibility
            var bookName = filePath.Substring(filePath.LastIndexOf("\\") + 1);
            // These visibility flags decide in Close whether the workbook and the application are
            // closed or left open for the user.
            _workBookWasVisible = _activeWorkbook.Application.Windows[bookName].Visible;

            // shows workbook if it is hidden
            if (!_workBookWasVisible && _excelVisible)
            {
                _activeWorkbook.Application.Windows[bookName].Visible = true;
            }

            // shows the excel app if it is hidden
            if (!_excelApp.Visible && _excelVisible)
            {
                // Excel is minimised before it is made visible, so it appears on the taskbar
                // without taking the screen.
                _excelApp.WindowState = XlWindowState.xlMinimized;
                _excelApp.Visible = true;
            }

            // get the active sheet
            if (string.IsNullOrEmpty(sheetName))
            {
                _activeSheet = (_Worksheet)_activeWorkbook.ActiveSheet;
            }
            else
            {
                _activeSheet = GetWorksheet(sheetName);
            }

            return true;
        }

        /// <summary>
        /// Reads the value from the specified zone.
        /// </summary>
        /// <param name="zoneName">The zone name.</param>
        /// <returns>Values</returns>
        public object[,] ReadZone(string zoneName)
        {
            #region Control

            // check if the zone name exists
            if (zoneName == null)
            {
                throw new ArgumentNullException("zoneName");
            }

            #endregion

            object[,] cells = null;

            Range rng;

            try
            {
                // A missing name or invalid reference makes Excel throw; this is turned into a
                // null result instead of an error.
                rng = _activeSheet.Range[zoneName, zoneName];

            }
            catch (Exception)
            {
                return null;
            }

            // the zone has been found
            if (rng != null)
            {
                // Value2 of a multi-cell range is a 1-based 2D array and is copied to a 0-based
                // one; a single cell gives a scalar, which is wrapped in a 1x1 array.
                if (rng.Rows.Count > 1 || rng.Columns.Count > 1)
                {
                    // get the array
                    var values = (Array)rng.Value2;

                    cells = LoadCells(values);
                }
                else
                {
                    cells = new object[1, 1];

                    // get the value in a cell
                    cells[0, 0] = rng.Value2;
                }
            }

            return cells;
        }

        /// <summary>
        /// Writes the specified array of value in the specified zone.
        /// </summary>
        /// <param name="zoneName">Name of the zone.</param>
        /// <param name="values">Array of value to write.</param>
        public void WriteZone(string zoneName, object[,] values)
        {
            // get the last empty row of opened sheet
            var row = _activeSheet.UsedRange.Row - 1 + _activeSheet.UsedRange.Rows.Count;

            WriteZone(zoneName, values, row, 0);
        }

        /// <summary>
        /// Writes the zone at specified row and column.
        /// </summary>
        /// <param name="zoneName">Name of the zone.</param>
        /// <param name="values">The values.</param>
        /// <param name="row">The row.</param>
        /// <param name="column">The column.</param>
        public void WriteZone(string zoneName, object[,] values, int row, int column)
        {
            WriteZone(zoneName, values, row, column, values.GetLength(0), values.GetLength(1));
        }

        /// <summary>
        /// Writes the zone at specified row and column.
        /// </summary>
        /// <param name="zoneName">Name of the zone.</param>
        /// <param name="value">The value.</param>
        /// <param name="row">The row.</param>
        /// <param name="column">The column.</param>
        public void WriteZone(string zoneName, string value, int row, int column)
        {
            WriteZone(zoneName, value, row, column, 1, 1);
        }

        /// <summary>
        /// Sets the zone color.
        /// </summary>
        /// <param name="zoneName">Name of the zone.</param>
        /// <param name="zoneColor">Zone color.</param>
        public void SetZoneColor(string zoneName, Color zoneColor)
        {
            Range rng = GetZone(zoneName);

            if (rng != null)
            {
                rng.Interior.Color = ColorTranslator.ToOle(zoneColor);
            }
        }

        /// <summary>
        /// Sets the zone font syle.
        /// </summary>
        /// <param name="zoneName">Name of the zone.</param>
        /// <param name="style">Style.</param>
        public void SetZoneFontSyle(string zoneName, FontStyle style)
        {
            Range rng = GetZone(zoneName);

            if (rng != null)
            {
                switch (style)
                {
                    case FontStyle.Bold:
                        rng.Font.Bold = true;
                        break;

                    case FontStyle.Italic:
                        rng.Font.Italic = true;
                        break;

                    default:
                        // Any other style, including combined flags such as Bold|Italic, clears
                        // both bold and italic instead of applying them.
                        rng.Font.Italic = false;
                        rng.Font.Bold = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Sets the zone font color.
        /// </summary>
        /// <param name="zoneName">Name of the zone.</param>
        /// <param name="zoneFontColor">Zone font color.</param>
        public void SetZoneFontColor(string zoneName, Color zoneFontColor)
        {
            Range rng = GetZone(zoneName);

            if (rng != null)
            {
                rng.Font.Color = ColorTranslator.ToOle(zoneFontColor);
            }
        }

        /// <summary>
        /// Deletes the zone name.
        /// </summary>
        /// <param name="zoneName">The zone name.</param>
        /// <param name="clearValue">
        /// 	<c>true</c> to clear value; otherwise, <c>false</c>.
        /// </param>
        public void DeleteZone(string zoneName, bool clearValue)
        {
            #region Control

            // check if the zone name is null
            if (zoneName == null)
            {
                throw new ArgumentNullException("zoneName");
            }

            #endregion

            // get the range of the specified zone
            var rng = GetZone(zoneName);

            if (rng != null)
            {
                // clear the value if needed
                if (clearValue)
                {
                    rng.Clear();
                }

                // delete the zone name
                foreach (Name name in _activeWorkbook.Names)
                {
                    if (name.Name == zoneName)
                    {
                        name.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// Int2s the string cell.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="col">The col.</param>
        /// <returns>A formated string for specified row and column</returns>
        public string Int2StringCell(int row, int col)
        {
            // Column letters from a 0-based index: quotient (rem) picks an optional first letter,
            // remainder (res) the last. Example: col 27 gives rem 1, res 1, so "AB"; col 0 gives
            // "A". Only two letters are produced, so col must be below 702 or Int2Char throws; the
            // row is 0-based and printed 1-based, so (0, 0) gives "A1".
            var rem = System.Math.DivRem(col, 26, out var res);

            var strCell = string.Empty;
            if (rem > 0)
            {
                strCell += Int2Char(rem - 1);
            }

            strCell += Int2Char(res);
            strCell += (row + 1).ToString();

            return strCell;
        }

        /// <summary>
        /// Closes the Excel file and restores the application culture.
        /// </summary>
        public void Close(bool disableMacro = false)
        {
            // IsEditMode is read first and, when not in edit mode, sets Interactive to false; the
            // next steps restore it to true. In edit mode nothing is touched on the application,
            // but the references are still dropped and the culture is restored below.
            if (!IsEditMode && _excelApp != null)
            {
                if (disableMacro)
                {
                    _excelApp.EnableEvents = false;
                }

                _excelApp.Interactive = true;

                // close the Excel app and the workbook is needed
                if (!_excelVisible && !_workBookWasVisible)
                {
                    // Alerts are silenced so the save on close does not prompt, then set back to
                    // their previous value.
                    var displayAlerts = _excelApp.DisplayAlerts;
                    _excelApp.DisplayAlerts = false;
                    CloseWorkBook(true);
                    _excelApp.DisplayAlerts = displayAlerts;
                }

                // Excel is quit only when this manager hid it and it was hidden before Open, so an
                // instance the user already had open is left running.
                if (!_excelVisible && !_excelWasVisible)
                {
                    _excelApp.DisplayAlerts = false;

                    if (_activeWorkbook != null)
                    {
                        _activeSheet = null;
                        _activeWorkbook.Close(false, Type.Missing, Type.Missing);
                        _activeWorkbook = null;
                    }

                    _excelApp.Quit();
                }
                
                if (disableMacro)
                {
                    _excelApp.EnableEvents = true;
                }
            }

            // free
            _activeSheet = null;
            _activeWorkbook = null;
            _excelApp = null;

            // rollback application culture
            if (_culture != null)
            {
                Thread.CurrentThread.CurrentCulture = _culture;
            }
        }

        /// <summary>
        /// Closes the work book.
        /// </summary>
        /// <param name="saveFile">
        /// 	<c>true</c> if save file; otherwise, <c>false</c>.
        /// </param>
        public void CloseWorkBook(bool saveFile)
        {
            // Only a workbook that was hidden before Open is closed; one the user already had
            // visible stays open. Its window is made visible before closing, so it is not saved in
            // a hidden state.
            if (_activeWorkbook != null && !_workBookWasVisible)
            {
                _activeSheet = null;
                _activeWorkbook.Application.Windows[_activeWorkbook.Name].Visible = true;
                _activeWorkbook.Close(saveFile, Type.Missing, Type.Missing);

                _activeWorkbook = null;
            }
        }

        /// <summary>
        /// Determines whether specified file is open.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>
        /// 	<c>true</c> if [is work book open] [the specified file path]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsWorkBookOpen(string filePath)
        {
            if (_excelApp == null)
            {
                // When no application exists yet, a new Excel instance is started, so only
                // workbooks in that instance are seen. The match is an exact, case-sensitive
                // string compare of the full path.
                var excelType = Type.GetTypeFromProgID("Excel.Application");
                _excelApp = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(excelType);
            }


            // enumarate each excel workbook
            foreach (Microsoft.Office.Interop.Excel.Workbook workBook in _excelApp.Workbooks)
            {
                // if the file path is correct
                if (workBook.Path + @"\" + workBook.Name == filePath)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates a new worksheet.
        /// </summary>
        /// <param name="workSheetName">Name of the work sheet.</param>
        public void CreateWorkSheet(string workSheetName)
        {
            // If a sheet with this name exists, case-insensitively, nothing happens, and the
            // active sheet is not switched to it.
            if (GetWorksheet(workSheetName) != null)
            {
                return;
            }

            // create new sheet
            _activeSheet = (_Worksheet)_activeWorkbook.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            _activeSheet.Name = workSheetName;

            // set the active sheet name for the next file opening
            _activeSheet.Activate();
        }

        public string Read(int row, int col)
        {
            var value = string.Empty;
            if (_activeSheet != null)
            {
                // Row and col are 0-based and Cells is 1-based. An empty cell yields null, not the
                // empty string default.
                value = _activeSheet.Cells[row + 1, col + 1].Value2?.ToString();
            }

            return value;
        }

        public void Write(string value, int row, int col)
        {
            _activeSheet.Cells[row + 1, col + 1].Value2 = value;
        }

        /// <summary>
        /// Determines whether the specified zone name is exist.
        /// </summary>
        /// <param name="zoneName">The zone name.</param>
        /// <returns>
        /// 	<c>true</c> if [is exist zone] [the specified zone name]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsExistZone(string zoneName)
        {
            #region Control

            // check if the zone name is null
            if (zoneName == null)
            {
                throw new ArgumentNullException("zoneName");
            }

            #endregion

            // get the range of the specified zone
            return GetZone(zoneName) != null;
        }

        /// <summary>
        /// Writes a value in the specified zone.
        /// </summary>
        /// <param name="zoneName">Name of the zone.</param>
        /// <param name="row">The row.</param>
        /// <param name="column">The column.</param>
        /// <param name="refZoneName">Name of the reference zone.</param>
        public void WriteZoneFromRefZone(string zoneName, int row, int column, string refZoneName)
        {
            var rng = GetZone(refZoneName);

            if (rng != null)
            {
                WriteZone(zoneName, rng, row, column);
            }
        }

        /// <summary>
        /// Writes a value in the specified zone.
        /// </summary>
        /// <param name="zoneName">Name of the zone.</param>
        /// <param name="row">The row.</param>
        /// <param name="column">The column.</param>
        /// <param name="refZoneName">Name of the reference zone.</param>
        public void WriteVerticalZoneFromRefZone(string zoneName, int row, int column, string refZoneName)
        {
            WriteVerticalZoneFromRefZone(zoneName, row, column, refZoneName, 1);
        }

        /// <summary>
        /// Writes the vertical zone from reference zone.
        /// </summary>
        /// <param name="zoneName">Name of the zone.</param>
        /// <param name="row">The row.</param>
        /// <param name="column">The column.</param>
        /// <param name="refZoneName">Name of the reference zone.</param>
        /// <param name="interpolationFactor">The interpolation factor.</param>
        public void WriteVerticalZoneFromRefZone(string zoneName, int row, int column, string refZoneName, int interpolationFactor)
        {
            var rng = GetZone(refZoneName);

            if (rng != null)
            {
                // The reference zone is transposed: its columns become rows, each repeated
                // interpolationFactor times. Example: a 2-row by 3-column reference with factor 2
                // gives a 6-row by 2-column zone.
                int nbRow = rng.Columns.Count*interpolationFactor;
                int nbCol = rng.Rows.Count;

                // get the start range where the new zone must be create on.
                var strCell = Int2StringCell(row, column);
                var rngExcelCell = _activeSheet.Range[strCell, Missing.Value];

                // get the zone where the values have been copied
                var rngZoneCopy = CreateZone(rngExcelCell, nbRow, nbCol, zoneName);


                for (var i = 0; i < rng.Rows.Count; i++)
                {
                    for (var j = 0; j < rng.Columns.Count; j++)
                    {
                        for (var k = 0; k < interpolationFactor; k++)
                        {
                            // Each target cell gets a relative formula pointing at the source
                            // cell; Row and Column are 1-based, hence the -1 before
                            // Int2StringCell.
                            rngZoneCopy.Cells[j*interpolationFactor + k + 1, i + 1].Formula = "=" +
                                                                                               Int2StringCell(
                                                                                                   rng.Row + i - 1,
                                                                                                   rng.Column + j - 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the size X of the specified zone.
        /// </summary>
        /// <param name="zoneName">The zone name.</param>
        /// <returns>Number of columns</returns>
        public int GetZoneSizeX(string zoneName)
        {
            var size = -1;
            var rng = GetZone(zoneName);

            if (rng != null)
            {
                size = rng.Columns.Count;
            }

            return size;
        }

        /// <summary>
        /// Gets the size Y of the specified zone.
        /// </summary>
        /// <param name="zoneName">The zone name.</param>
        /// <returns>Number of rows</returns>
        public int GetZoneSizeY(string zoneName)
        {
            var size = -1;
            var rng = GetZone(zoneName);

            if (rng != null)
            {
                size = rng.Rows.Count;
            }

            return size;
        }

        /// <summary>
        /// Creates the file.
        /// </summary>
        /// <param name="fileName">File path.</param>
        public void CreateFile(string fileName)
        {
            if (_excelApp == null)
            {
                // Excel application
                var t = Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"));
                _excelApp = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(t);
            }

            // create the file
            var workBook = (_Workbook)_excelApp.Workbooks.Add(Type.Missing);

            workBook.SaveAs(fileName, XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false, false,
                                         XlSaveAsAccessMode.xlExclusive, Type.Missing, Type.Missing, Type.Missing,
                                         Type.Missing, Type.Missing);
            workBook.Close(false, Type.Missing, Type.Missing);
        }

        public int GetLastEmptyRow()
        {
            // Searches backwards by rows for any non-empty cell, so this returns the 1-based row
            // of the last used cell, or 0 for an empty sheet.
            var rng = _activeSheet.Cells.Find("*", Missing.Value, Missing.Value, Missing.Value, XlSearchOrder.xlByRows, XlSearchDirection.xlPrevious, false, Missing.Value, Missing.Value);
            int lastEmptyRow = 0;

            if (rng != null)
            {
                lastEmptyRow = rng.Row;
            }

            return lastEmptyRow;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Maps a value between 0 and 25 to A to Z.
        /// </summary>
        /// <param name="value">Value to map.</param>
        /// <returns>Char between A to Z.</returns>
        /// <exception cref="ArgumentException">If the value is lower than 0 or greater than 25.</exception>
        private static char Int2Char(int value)
        {
            // control if value is included in [0, 25]
            if (value < 0 || value > 25)
            {
                throw new ArgumentException("Value out of range.");
            }

            // 65 is the character code of 'A', so 0 to 25 maps to 'A' to 'Z'.
            return (char) ((byte) 65 + (byte) (value));
        }


        /// <summary>
        /// Checks the size of the range.
        /// </summary>
        /// <param name="rng">The Range.</param>
        /// <param name="rowSize">Size of the row.</param>
        /// <param name="columnSize">Size of the column.</param>
        /// <returns>True for right size, otherwise false.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        private static bool CheckSize(Range rng, int rowSize, int columnSize)
        {
            #region Control

            if (rng == null)
            {
                throw new ArgumentNullException("rng");
            }
            #endregion

            // initialize size like it is a single cell
            var nbRow = 1;
            var nbColumn = 1;


            // A multi-cell range returns an array from Value2 and a single cell a scalar, so the
            // size starts as 1x1.
            if (rng.Value2 is Array)
            {
                var array = (Array)rng.Value2;

                // get the real size of array
                nbRow = array.GetLength(0);

                if (array.Rank > 1)
                    nbColumn = array.GetLength(1);
            }

            // check and return result
            if (nbRow == rowSize && nbColumn == columnSize)
                return true;

            return false;
        }


        /// <summary>
        /// Loads the cells.
        /// </summary>
        /// <param name="cells">The cells.</param>
        /// <returns>Returns array of object</returns>
        private static object[,] LoadCells(Array cells)
        {
            var rowNb = cells.GetLength(0);
            var columnNb = cells.GetLength(1);
            var tabObj = new object[rowNb, columnNb];

            for (var i = 0; i < rowNb; i++)
            {
                for (var j = 0; j < columnNb; j++)
                {
                    // The source array is 1-based in both dimensions, as Excel returns it.
                    tabObj[i, j] = cells.GetValue(i + 1, j + 1);
                }
            }

            return tabObj;
        }

        /// <summary>
        /// Exits the edit mode.
        /// </summary>
        /// <param name="forcedMessage">if set to <c>true</c> [forced message].</param>
        /// <returns></returns>
        private bool ExitEditMode(bool forcedMessage)
        {
            var keepLoop = true;
            var cancel = false;

            while (keepLoop)
            {
                // Shows the prompt again until the user leaves edit mode or presses Cancel. With
                // forcedMessage true, only Cancel ends the loop.
                if (forcedMessage || IsEditMode)
                {
                    DialogResult res = MessageBox.Show("An Excel cell is being edited. You must exit the edit mode before proceeding", "Attention", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning);
                    if (res == DialogResult.Cancel)
                    {
                        keepLoop = false;
                        cancel = true;
                    }
                }
                else
                {
                    keepLoop = false;
                }
            }

            // exit the application
            if (cancel)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the exists MSExcel application by loading the excel file.
        /// </summary>
        /// <param name="filePath">The file path to open.</param>
        /// <returns>True if succeed.</returns>
        private bool SetExcelAppByMoniker(string filePath)
        {
            var keepLoop = true;
            var cancel = false;

            while (keepLoop)
            {
                try
                {
                    // Binding fails while Excel is busy, for example during cell editing, so the
                    // user is asked to retry. The loop runs until it succeeds or the user cancels.
                    _activeWorkbook = (Workbook)Marshal.BindToMoniker(filePath);
                    _excelApp = _activeWorkbook.Application;
                    keepLoop = false;
                }
                catch (Exception)
                {
                    DialogResult res = MessageBox.Show("An Excel cell is being edited. You must exit the edit mode before proceeding", "Attention", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning);
                    if (res == DialogResult.Cancel)
                    {
                        keepLoop = false;
                        cancel = true;
                    }
                }
            }

            // exit the application
            if (cancel)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the worksheet.
        /// </summary>
        /// <param name="sheetName">Name of the sheet.</param>
        /// <returns>Specidied sheet or null if not fond.</returns>
        private _Worksheet GetWorksheet(string sheetName)
        {
            #region Control

            if (sheetName == null)
            {
                throw new ArgumentNullException("sheetName");
            }

            #endregion

            // for each sheet
            foreach (_Worksheet sheet in _activeWorkbook.Worksheets)
            {
                // compare sheet names without case sensitive
                if (string.Equals(sheet.Name, sheetName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return sheet;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the range of the specified zone
        /// </summary>
        /// <param name="zoneName">The zone name.</param>
        /// <returns>the range of the specified zone.</returns>
        private Range GetZone(string zoneName)
        {
            try
            {
                return _activeSheet.Range[zoneName, zoneName];
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Creates the specified zone
        /// </summary>
        /// <param name="rngStart">The range sart.</param>
        /// <param name="nbRow">The nb rows.</param>
        /// <param name="nbCol">The nd cols.</param>
        /// <param name="zoneName">Name of the zone.</param>
        /// <returns>the range of new created zone.</returns>
        private Range CreateZone(Range rngStart, int nbRow, int nbCol, string zoneName)
        {
            #region Control

            // An existing zone with this name has its values cleared and its name deleted before
            // it is defined again with the new size.
            var rng = GetZone(zoneName);

            // if the zone already exists
            if (rng != null)
            {
                DeleteZone(zoneName, true);
            }

            #endregion

            try
            {
                // The end cell is computed as 0-based for Int2StringCell. Example: a start at B2
                // (Row 2, Column 2) with 3 rows and 2 columns ends at C4.
                int rowIndex = rngStart.Row - 1 + nbRow - 1;
                int colIndex = rngStart.Column - 1 + nbCol - 1;
                var strCell = Int2StringCell(rowIndex, colIndex);

                // Add the zone name to the workbook
                Range rngEndRange = _activeSheet.Range[strCell, Type.Missing];
                Range rngZone = _activeSheet.Range[rngStart, rngEndRange];
                _activeWorkbook.Names.Add(zoneName, rngZone, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                return rngZone;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the specified array of value in the specified zone.
        /// </summary>
        /// <param name="zoneName">Name of the zone.</param>
        /// <param name="values">Array of value to write.</param>
        /// <param name="row">The row index of sheet.</param>
        /// <param name="column">The column index of sheet.</param>
        /// <param name="rowSize">Number of rows to write.</param>
        /// <param name="colSize">Number of cols to write.</param>
        private void WriteZone(string zoneName, object values, int row, int column, int rowSize, int colSize)
        {
            #region Control

            // get the range of the specified zone
            var rng = GetZone(zoneName);

            var isGoodSize = false;

            // if rng is not null and have same size that array
            if (rng != null)
            {
                isGoodSize = CheckSize(rng, rowSize, colSize);
            }

            // if range not exists or size are not the same
            if (rng == null || !isGoodSize)
            {
                // get the start range where the new zone must be create on.
                var strCell = Int2StringCell(row, column);
                var rngExcelCell = _activeSheet.Range[strCell, Missing.Value];

                // create zone
                rng = CreateZone(rngExcelCell, rowSize, colSize, zoneName);
            }

            #endregion

            // write value in excel
            if (rng != null)
            {
                if (values is Range range)
                {
                    // A range value writes a relative formula pointing at the reference's top-left
                    // cell into the whole zone, so Excel shifts it across the zone's cells.
                    rng.Formula = "=" + Int2StringCell(range.Row - 1, range.Column - 1);
                }
                else
                {
                    rng.set_Value(Missing.Value, values);
                }
            }
            else
            {
                throw new ApplicationException("The zone " + zoneName + "failed to be write.");
            }
        }


        /// <summary>
        /// Writes the specified array of value in the specified zone.
        /// </summary>
        /// <param name="zoneName">Name of the zone.</param>
        /// <param name="refRange">Array of value to write.</param>
        /// <param name="row">The row index of sheet.</param>
        /// <param name="column">The column index of sheet.</param>
        private void WriteZone(string zoneName, Range refRange, int row, int column)
        {
            WriteZone(zoneName, refRange, row, column, refRange.Rows.Count, refRange.Columns.Count);
        }
        #endregion
    }
}
