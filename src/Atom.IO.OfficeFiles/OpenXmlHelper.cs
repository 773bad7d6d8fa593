/*
 * Creates, opens and edits spreadsheet workbooks through the Open XML SDK, keeping one
 * SpreadsheetDocument per helper instance. CreateExcelDocument or OpenExcelDocument must run
 * first, because the other document calls read _document, and only CreateExcelDocument sets up the
 * shared string table part that the two InsertSharedStringItem methods need. Cells are found or
 * made with InsertCellInWorksheet and filled by SetCellValue, the shared string methods or
 * SetInlineRichTextInCell. SetCellColor picks a style index into the stylesheet that
 * GenerateStylePartContent builds from the same _colorTab list. SaveDocument writes the workbook
 * part, FlushSharedStringTable writes the string table, and Dispose or CloseDocument releases the
 * document.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Atom.Core;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Atom.IO.OfficeFiles
{
    /// <summary>
    /// Owns the open document, so instances should be disposed; disposing also empties the shared
    /// string map.
    /// </summary>
    public class OpenXmlHelper : IDisposable
    {
        /// <summary>
        /// Style index of the third cell format written by GenerateStylePartContent, the one with
        /// built-in number format 14, so that SetCellValue shows DateTime values as dates rather
        /// than as serial numbers. It holds only while that format stays at position 2.
        /// </summary>
        public const uint CellDateFormatIndex = 2;
        /// <summary>
        /// Set by the first Dispose(bool) call so that later calls do nothing.
        /// </summary>
        private bool disposedValue;
        /// <summary>
        /// Null until CreateExcelDocument or OpenExcelDocument succeeds. Most methods check it and
        /// return null or false, while AddSheetToExcelDoc relies on its catch block instead.
        /// </summary>
        private SpreadsheetDocument _document;
        /// <summary>
        /// Assigned only in CreateExcelDocument; while it is null the two InsertSharedStringItem
        /// methods return without touching the cell.
        /// </summary>
        private SharedStringTablePart _sharedStringTablePart;
        /// <summary>
        /// Maps a string key to its position in the shared string table. Both insert methods use
        /// it, and positions are taken from the table's item count, so an item already in the
        /// table keeps its own position.
        /// </summary>
        private Dictionary<string, int> _dicoSharedStringIndexer;
        /// <summary>
        /// Ordered list of Rgb strings. Position i becomes font i + 1 and cell format i + 3 in the
        /// stylesheet, and GetStyleIndexForColorIndex relies on the same order, so reordering or
        /// adding entries shifts every color style index.
        /// </summary>
        private List<string> _colorTab;

        /// <summary>
        /// Fills the color list first because GenerateStylePartContent reads it when
        /// CreateExcelDocument builds the stylesheet. The ten entries give color style indexes 3 to
        /// 12.
        /// </summary>
        public OpenXmlHelper()
        {
            _colorTab = new List<string>();
            _colorTab.Add("FF0070C0");
            _colorTab.Add("FFFF0000");
            _colorTab.Add("FF00B050");
            _colorTab.Add("FF7030A0");
            _colorTab.Add("FFFFC000");
            _colorTab.Add("FF808080");
            _colorTab.Add("FFC0C0C0");
            _colorTab.Add("FF404040");
            _colorTab.Add("FF202020");
            _colorTab.Add("FF606060");
            _dicoSharedStringIndexer = new Dictionary<string, int>();
        }

        /// <summary>
        /// Creates a new workbook, or reopens an existing one for editing when overwrite is false,
        /// then attaches a stylesheet and makes sure a shared string table exists. Any exception is
        /// swallowed and reported as false, leaving _document in whatever state it had reached.
        /// </summary>
        public bool CreateExcelDocument(string fileName, bool overwrite)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    // With overwrite true the old file is deleted first so that Create starts from
                    // an empty package; otherwise the file is opened read-write and its parts are
                    // kept.
                    if (overwrite)
                    {
                        System.IO.File.Delete(fileName);
                        _document = SpreadsheetDocument.Create(fileName, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook);
                    }
                    else
                    {
                        _document = SpreadsheetDocument.Open(fileName, true);
                    }
                }
                else
                {
                    _document = SpreadsheetDocument.Create(fileName, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook);
                }

                // A package from Create has no workbook part at this point, and an opened one may
                // lack it too, so an empty Workbook is added here.
                if (_document.WorkbookPart == null)
                {
                    _document.AddWorkbookPart().Workbook = new DocumentFormat.OpenXml.Spreadsheet.Workbook();
                }

                // Add cell stylesheet

                WorkbookStylesPart wbsp = _document.WorkbookPart.AddNewPart<WorkbookStylesPart>();
                // The styles part is filled by GenerateStylePartContent so that style indexes 0 to
                // 2 and the color styles match what SetCellValue and GetStyleIndexForColorIndex
                // assume.
                GenerateStylePartContent(wbsp);

                // Add shared string table
                if (_document.WorkbookPart.GetPartsOfType<SharedStringTablePart>().Count() == 0)
                {
                    // An existing table is reused so its items keep their positions; items from
                    // the insert methods are appended after them.
                    _sharedStringTablePart = _document.WorkbookPart.AddNewPart<SharedStringTablePart>();
                }
                else
                {
                    _sharedStringTablePart = _document.WorkbookPart.GetPartsOfType<SharedStringTablePart>().First();
                }

                // A freshly added part has no root element yet, so an empty table is created for
                // the insert methods to append to.
                if(_sharedStringTablePart.SharedStringTable == null)
                {
                    _sharedStringTablePart.SharedStringTable = new SharedStringTable();
                }

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Opens an existing file, read-only unless isEditable is true, and returns false when the
        /// file does not exist or opening throws. _sharedStringTablePart is not set here, so the
        /// InsertSharedStringItem methods do nothing on a document opened this way, while
        /// GetCellValue still finds the table through the workbook part.
        /// </summary>
        public bool OpenExcelDocument(string fileName, bool isEditable = false)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    _document = SpreadsheetDocument.Open(fileName, isEditable);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Only the Workbook element is saved here; the shared string table is written by
        /// FlushSharedStringTable. A workbook with no sheets first gets one named sheet1, so the
        /// saved file lists a sheet.
        /// </summary>
        public bool SaveDocument()
        {
            try
            {
                if (_document == null || _document.WorkbookPart == null || _document.WorkbookPart.Workbook == null)
                {
                    return false;
                }

                if (_document.WorkbookPart.Workbook.Sheets.IsNullOrEmpty())
                {
                    AddSheetToExcelDoc("sheet1");
                }

                _document.WorkbookPart.Workbook.Save();

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false when no document was created or opened. The field keeps its reference
        /// after disposal.
        /// </summary>
        public bool CloseDocument()
        {
            try
            {
                if (_document == null)
                {
                    return false;
                }

                _document.Dispose();

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Adds a worksheet part holding a Columns element with one column of width 10.71, then an
        /// empty SheetData, in that order because the schema places cols before sheetData. The new
        /// Sheet entry links to the part by relationship id. Returns null on any failure, including
        /// when no document is open. Sheet names are not checked for duplicates.
        /// </summary>
        public WorksheetPart AddSheetToExcelDoc(string sheetName)
        {
            try
            {
                WorksheetPart newWorksheetPart = _document.WorkbookPart.AddNewPart<WorksheetPart>();
                newWorksheetPart.Worksheet = new DocumentFormat.OpenXml.Spreadsheet.Worksheet();
                Columns columns = new Columns(new Column() { Min = 1, Max = 1, Width = 10.71 });
                newWorksheetPart.Worksheet.Append(columns);

                SheetData sheetData = new SheetData();
                newWorksheetPart.Worksheet.Append(sheetData);


                Sheets sheets = _document.WorkbookPart.Workbook.GetFirstChild<Sheets>();

                if (_document.WorkbookPart.Workbook.Sheets.IsNullOrEmpty())
                {
                    sheets = _document.WorkbookPart.Workbook.AppendChild<Sheets>(new Sheets());
                }

                uint sheetId = 1;

                // The id is one more than the highest existing id, not the sheet count: with ids 1
                // and 3 present the new sheet gets 4, so it cannot clash with an existing id.
                if (sheets.Elements<Sheet>().Count() > 0)
                {
                    sheetId = sheets.Elements<Sheet>().Select(s => s.SheetId.Value).Max() + 1;
                }

                Sheet sheet = new Sheet() { Id = _document.WorkbookPart.GetIdOfPart(newWorksheetPart), SheetId = sheetId, Name = sheetName };

                _document.WorkbookPart.Workbook.Sheets.Append(sheet);

                // persist workbookpart
                _document.WorkbookPart.Workbook.Save();

                return newWorksheetPart;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns sheet names in workbook order, or null when no workbook is loaded. If reading
        /// throws, the list is returned as it stands.
        /// </summary>
        public List<string> GetExcelSheets()
        {
            var sheets = new List<string>();

            try
            {
                if (_document == null || _document.WorkbookPart == null || _document.WorkbookPart.Workbook == null)
                {
                    return null;
                }

                sheets.AddRange(_document.WorkbookPart.Workbook.Descendants<Sheet>().Select(x => x.Name.Value));
            }
            catch (Exception ex)
            {
            }

            return sheets;
        }

        /// <summary>
        /// Finds a sheet by name, ignoring case under the invariant culture, then resolves its
        /// relationship id to the worksheet part. Null comes back when no workbook is loaded, no
        /// name matches, or the lookup throws, for example with a null sheetName.
        /// </summary>
        public WorksheetPart GetExcelSheet(string sheetName)
        {
            try
            {
                if (_document == null || _document.WorkbookPart == null || _document.WorkbookPart.Workbook == null)
                {
                    return null;
                }

                // If two sheet names differ only by case, the first one in workbook order wins.
                Sheet sheet = _document.WorkbookPart.Workbook.Descendants<Sheet>().FirstOrDefault(s => sheetName.Equals(s.Name, StringComparison.InvariantCultureIgnoreCase));

                if (sheet != null)
                {
                    return (WorksheetPart)_document.WorkbookPart.GetPartById(sheet.Id);
                }
            }
            catch (Exception ex)
            {
                return null;
            }

            return null;
        }

        public IEnumerable<Row> GetRows(WorksheetPart sheet)
        {
            // Assumes the worksheet has a SheetData element, with no null check. Rows without
            // cells may be absent, so a row's position in the sequence need not match its
            // RowIndex.
            return sheet.Worksheet.GetFirstChild<SheetData>().Elements<Row>();
        }

        public IEnumerable<Cell> GetCells(Row row)
        {
            // Only cells stored in the row are returned, and empty columns may be absent, so a
            // cell's position is not its column number; GetIndexFromCellReference on its reference
            // gives the column.
            return row.Elements<Cell>();
        }

        //returns the reference as String from a index (zero based)
        public string GetCellReferenceFromIndex(int rowIndex, int colIndex)
        {
            // Takes zero-based indexes, unlike InsertCellInWorksheet and GetExcelColumnName, which
            // take one-based numbers. The loop is bijective base 26: each step takes the last
            // letter and strips it. Example (4, 27): dividend 28 gives modifier 1 ('B') and then
            // dividend 1, which gives modifier 0 ('A'), so the result is AB5.
            int dividend = colIndex + 1;
            string columnName = String.Empty;

            while (dividend > 0)
            {
                int modifier = (dividend - 1) % 26;
                char c = Convert.ToChar(65 + modifier);
                columnName = String.Concat(c, columnName);
                dividend = (dividend - modifier) / 26;
            }

            return columnName + (rowIndex + 1).ToString();
        }

        //returns the one based row and column numbers of a reference
        public (int rowIndex, int colIndex) GetIndexFromCellReference(string reference)
        {
            // Only uppercase letters are stripped for the row part, so the reference must be
            // uppercase. Unlike GetCellReferenceFromIndex, both results are one-based: AB5 gives
            // column digits 1 and 2, colIndex 2 + 1 * 26 = 28, and row 5.
            string columnName = Regex.Replace(reference, "[0-9]", string.Empty);
            string rowName = Regex.Replace(reference, "[A-Z]", string.Empty);

            int[] digits = new int[columnName.Length];
            for (int i = 0; i < columnName.Length; i++)
            {
                // Convert.ToInt32 on a char gives its character code, so A maps to 65 - 64 = 1 and
                // Z to 26.
                digits[i] = Convert.ToInt32(columnName[i]) - 64;
            }

            int mul = 1; int colIndex = 0;
            for (int pos = digits.Length - 1; pos >= 0; pos--)
            {
                colIndex += digits[pos] * mul;
                mul *= 26;
            }

            return (Convert.ToInt32(rowName), colIndex);
        }

        /// <summary>
        /// Returns the cell at the one-based column and row, creating the row and the cell if
        /// missing, or null if anything throws. An existing cell is matched by exact reference
        /// text, so stored references must use the same uppercase form. A new row is appended at
        /// the end of SheetData, so rows stay in ascending order only if callers create them in
        /// ascending order.
        /// </summary>
        public Cell InsertCellInWorksheet(uint columnIndex, uint rowIndex, WorksheetPart worksheetPart)
        {
            try
            {
                SheetData sheetData = worksheetPart.Worksheet.GetFirstChild<SheetData>();
                string columnName = GetExcelColumnName(columnIndex);
                string cellReference = columnName + rowIndex.ToString();

                // If the worksheet does not contain a row with the specified row index, insert one.
                Row row;
                if (sheetData.Elements<Row>().Where(r => r.RowIndex == rowIndex).Count() != 0)
                {
                    row = sheetData.Elements<Row>().Where(r => r.RowIndex == rowIndex).First();
                }
                else
                {
                    row = new Row() { RowIndex = rowIndex };
                    sheetData.Append(row);
                }

                // If there is not a cell with the specified column name, insert one.  
                if (row.Elements<Cell>().Where(c => c.CellReference.Value == columnName + rowIndex.ToString()).Count() > 0)
                {
                    return row.Elements<Cell>().Where(c => c.CellReference.Value == cellReference).First();
                }
                else
                {
                    // Cells must be in sequential order according to CellReference. Determine where to insert the new cell.
                    Cell refCell = null;

                    // Looks for the first cell that sorts after the new reference; inserting C3
                    // into a row holding A3, B3 and D3 stops at D3. When none sorts after it,
                    // refCell stays null and InsertBefore puts the new cell at the end of the row.
                    foreach (Cell cell in row.Elements<Cell>())
                    {
                        // A longer reference in the same row is a later column. References of the
                        // same length are compared as strings. Comparing "B1" with "AA1" as plain
                        // strings would put AA1 before B1.
                        if (cell.CellReference.Value.Length > cellReference.Length || (cell.CellReference.Value.Length == cellReference.Length && string.Compare(cell.CellReference.Value, cellReference, true) > 0))
                        {
                            refCell = cell;
                            break;
                        }
                    }

                    Cell newCell = new Cell() { CellReference = cellReference };
                    row.InsertBefore(newCell, refCell);

                    return newCell;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Untyped cells return their InnerText as stored. Shared strings are resolved by position,
        /// and booleans become TRUE or FALSE. Every other data type, including String, Number and
        /// InlineString, yields an empty string. A typed cell returns null when no workbook part is
        /// available.
        /// </summary>
        public string GetCellValue(Cell cell)
        {
            string value = cell.InnerText;

            if (cell.DataType != null)
            {
                if (_document == null || _document.WorkbookPart == null)
                {
                    return null;
                }

                if (cell.DataType.Value == CellValues.SharedString)
                {
                    // Finds the table through the workbook rather than through
                    // _sharedStringTablePart, so this also works after OpenExcelDocument. If no
                    // table part exists, the index text itself is returned.
                    var stringTablePart = _document.WorkbookPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();

                    if (stringTablePart != null)
                    {
                        // The value is the zero-based position of the item. Its InnerText joins
                        // all runs, so a colored item from InsertSharedStringItemWithColorPart
                        // comes back with its separators, such as a/b.
                        value = stringTablePart.SharedStringTable.ElementAt(int.Parse(value)).InnerText;
                    }
                }
                else if (cell.DataType.Value == CellValues.Boolean)
                {
                    if (value == "0")
                    {
                        value = "FALSE";
                    }
                    else
                    {
                        value = "TRUE";
                    }
                }
                else
                {
                    value = string.Empty;
                }
            }

            return value;
        }

        /// <summary>
        /// Writes a typed value into a non-null cell. Strings are stored as the String type, not in
        /// the shared string table. Numbers use the invariant culture, so 1.5 is written as 1.5
        /// whatever the current decimal separator. Only decimal, double, float, int and long get a
        /// value; other numeric types such as short or uint set the Number type but leave the
        /// previous content. A null value clears the content and keeps the existing data type.
        /// </summary>
        public void SetCellValue(object value, Cell cell)
        {
            if (cell != null)
            {
                if (value != null)
                {
                    if (value is string)
                    {
                        cell.DataType = CellValues.String;
                        cell.CellValue = new CellValue(value.ToString());
                    }
                    else if (value is DateTime)
                    {
                        cell.DataType = CellValues.Number; // DateTime is not a native type of xls ... so we make a conversion

                        // ToOADate gives a day count with the time of day as the fraction, so noon
                        // adds 0.5. Style index 2 makes the number display as a date; a later
                        // SetCellColor replaces this style index.
                        cell.CellValue = new CellValue(((DateTime)value).ToOADate().ToString(CultureInfo.InvariantCulture));
                        cell.StyleIndex = CellDateFormatIndex;
                    }
                    else if (value is bool)
                    {
                        cell.DataType = CellValues.Boolean;

                        // Booleans are stored as 1 or 0, which GetCellValue maps back to TRUE or
                        // FALSE.
                        CellValue cellValue = new CellValue((bool)value ? "1" : "0");
                        cell.CellValue = cellValue;
                    }
                    else // all numeric here
                    {
                        cell.DataType = CellValues.Number;
                        if (value is decimal)
                        {
                            cell.CellValue = new CellValue(((decimal)value).ToString(CultureInfo.InvariantCulture));
                        }
                        else if (value is double)
                        {
                            cell.CellValue = new CellValue(((double)value).ToString(CultureInfo.InvariantCulture));
                        }
                        else if (value is float)
                        {
                            cell.CellValue = new CellValue(((float)value).ToString(CultureInfo.InvariantCulture));
                        }
                        else if (value is int)
                        {
                            cell.CellValue = new CellValue(((int)value).ToString(CultureInfo.InvariantCulture));
                        }
                        else if (value is long)
                        {
                            cell.CellValue = new CellValue(((long)value).ToString(CultureInfo.InvariantCulture));
                        }
                    }
                }
                else
                {
                    cell.CellValue = new CellValue();
                }
            }
        }

        /// <summary>
        /// Fonction qui permet de modifier la couleur d'une cellule du tableau,
        /// la cellule a du être déclarée dans SetCellValue
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="colorIndex">Index dans le tableau des couleurs</param>
        public void SetCellColor(Cell cell, uint colorIndex)
        {
            if (cell == null)
                return;

            // Replaces any earlier style index, so a date cell colored this way loses its date
            // format; an index past the list length wraps, as GetStyleIndexForColorIndex shows.
            uint styleIndex = GetStyleIndexForColorIndex(colorIndex);
            cell.StyleIndex = styleIndex;
        }

        /// <summary>
        /// Affecte les valeurs d'un tableau de string à une cellule
        /// Les valeurs sont affectées en inline sous forme de texte riche
        /// </summary>
        /// <param name="values"></param>
        /// <param name="cell"></param>
        public void SetInlineRichTextInCell(Cell cell, List<string> values)
        {
            if (cell == null || values == null)
                return;

            // Builds one run per value in 11-point Calibri with the next color of _colorTab. The
            // InlineString is appended to the cell without removing content already there.
            cell.DataType = CellValues.InlineString;
            InlineString inlineString = new InlineString();

            //values peut avoir un nombre d'éléments supérieur à base de couleurs, donc si on dépasse plus boucler sur les couleurs disponibles
            int index = 0;
            for (int i = 0; i < values.Count; i++)
            {
                Run run = new Run();
                RunProperties rar = new RunProperties();
                Text text = new Text();
                FontSize fontSize = new FontSize() { Val = 11 };
                RunFont runFont = new RunFont() { Val = "Calibri" };
                FontFamily fontFamily = new FontFamily() { Val = 2 };
                FontScheme fontScheme = new FontScheme() { Val = FontSchemeValues.Minor };
                Color color = new Color() { Rgb = _colorTab[index++] };
                // Wraps back to the first color after the last, so twelve values use colors 0 to 9
                // and then 0 and 1.
                if (index >= _colorTab.Count)
                    index = 0;

                text.Text = values[i];
                rar.Append(fontSize);
                rar.Append(color);
                rar.Append(runFont);
                rar.Append(fontFamily);
                rar.Append(fontScheme);
                run.Append(rar);
                run.Append(text);
                inlineString.AppendChild(run);
                // Values are joined by '/' runs, none after the last value. A separator run has no
                // properties, so it displays in the cell's own font.
                if (i < values.Count - 1)
                {
                    Run separatorRun = new Run();
                    Text separator = new Text() { Text = "/" };
                    separatorRun.Append(separator);
                    inlineString.AppendChild(separatorRun);
                }
            }
            cell.AppendChild(inlineString);
        }

        /// <summary>
        /// Crée un tableau de string
        /// Le tableau est stocké dans une SharedStringTablePart
        /// Cette sharedStringTablePart est déclarée dans la workbookpart
        /// </summary>
        /// <param name="values"></param>
        /// <param name="aCell"></param>
        public void InsertSharedStringItemWithColorPart(List<string> values, Cell aCell)
        {
            // Deduplicates by the values joined with '/', so the same list reuses one colored item
            // and the cell only receives its position. The key lives in the same dictionary as the
            // plain strings from InsertSharedStringItem.
            if (values.IsNullOrEmpty())
                return;

            if (_sharedStringTablePart == null)
                return;

            if (_sharedStringTablePart.SharedStringTable == null)
                _sharedStringTablePart.SharedStringTable = new SharedStringTable();

            //String temporaire pour créer un index
            string tempKey = values.Aggregate((a, b) => a + "/" + b);

            int i = -1;
            if (!_dicoSharedStringIndexer.TryGetValue(tempKey, out i))
            {
                var item = new SharedStringItem();

                //values peut avoir un nombre d'éléments supérieur à base de couleurs, donc si on dépasse plus boucler sur les couleurs disponibles
                int index = 0;
                // Runs are built exactly as in SetInlineRichTextInCell, with the same color
                // wrapping and '/' separator runs.
                for (int j = 0; j < values.Count; j++)
                {
                    Run r = new Run();
                    RunProperties rar = new RunProperties();
                    Text text = new Text();
                    FontSize fontSize = new FontSize() { Val = 11 };
                    RunFont runFont = new RunFont() { Val = "Calibri" };
                    FontFamily fontFamily = new FontFamily() { Val = 2 };
                    FontScheme fontScheme = new FontScheme() { Val = FontSchemeValues.Minor };
                    Color color = new Color() { Rgb = _colorTab[index++] };
                    if (index >= _colorTab.Count)
                        index = 0;

                    text.Text = values[j];
                    rar.Append(fontSize);
                    rar.Append(color);
                    rar.Append(runFont);
                    rar.Append(fontFamily);
                    rar.Append(fontScheme);
                    r.Append(rar);
                    r.Append(text);

                    item.Append(r);
                    if (j < values.Count - 1)
                    {
                        Run separatorRun = new Run();
                        Text separator = new Text() { Text = "/" };
                        separatorRun.Append(separator);
                        item.Append(separatorRun);
                    }
                }

                _sharedStringTablePart.SharedStringTable.Append(item);

                // The new position is the last item of the table because items are only appended.
                i = _sharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().Count() - 1;
                _dicoSharedStringIndexer[tempKey] = i;
            }

            // The cell stores only the position, for example 4, and the SharedString type tells
            // readers such as GetCellValue to resolve it through the table.
            aCell.CellValue = new CellValue(i.ToString());
            aCell.DataType = new EnumValue<CellValues>(CellValues.SharedString);
        }

        public void FlushSharedStringTable()
        {
            // Writes the in-memory table to its part. SaveDocument does not do this, so call it
            // after the last shared string insert.
            _sharedStringTablePart?.SharedStringTable?.Save();
        }

        /// <summary>
        /// Crée une simple string
        /// La string est stockée dans une SharedStringTablePart
        /// Cette sharedStringTablePart est déclarée dans la workbookpart
        /// </summary>
        /// <param name="value"></param>
        /// <param name="aCell"></param>
        public void InsertSharedStringItem(string value, Cell aCell)
        {
            // Uses the same reuse scheme as the colored version, but keys on the raw text and
            // stores a plain Text item. In a table with 2 items, inserting x stores it at position
            // 2, and inserting x again only writes 2 into the cell. A null value or a missing
            // table part leaves the cell untouched.
            if (value == null)
                return;

            if (_sharedStringTablePart == null)
                return;

            if (_sharedStringTablePart.SharedStringTable == null)
                _sharedStringTablePart.SharedStringTable = new SharedStringTable();

            int i = -1;
            if (!_dicoSharedStringIndexer.TryGetValue(value, out i))
            {
                _sharedStringTablePart.SharedStringTable.AppendChild(new SharedStringItem(new Text(value)));

                i = _sharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().Count() - 1;
                _dicoSharedStringIndexer[value] = i;
            }

            aCell.CellValue = new CellValue(i.ToString());
            aCell.DataType = new EnumValue<CellValues>(CellValues.SharedString);
        }
        
        public string GetExcelColumnName(uint columnNumber)
        {
            // Turns a one-based column number into letters with the same bijective base-26 loop as
            // GetCellReferenceFromIndex: 26 gives Z, 27 gives AA, 28 gives AB, and 0 gives an
            // empty string.
            uint dividend = columnNumber;
            string columnName = String.Empty;

            while (dividend > 0)
            {
                uint modifier = (dividend - 1) % 26;
                char c = Convert.ToChar(65 + modifier);
                columnName = String.Concat(c, columnName);
                dividend = (dividend - modifier) / 26;
            }

            return columnName;
        }

        /// <summary>
        /// Sets the width for columns of the excel sheet.use double.MinValue for autoWidth
        /// </summary>
        /// <param name="columnsWidth"></param>
        /// <param name="sheet"></param>
        public void SetColumnsWidth(List<double> columnsWidth, Worksheet sheet)
        {
            // Entry i of the list is applied by position to the i-th existing Column element, not
            // by its Min and Max. Once the existing elements run out, a new Column is added for
            // column i + 1. On a sheet from AddSheetToExcelDoc, [20, MinValue, 15] sets column 1
            // to a custom 20, then appends column 2 at 10.71 and column 3 at a custom 15. Existing
            // columns beyond the list are left as they are.
            Columns columns = sheet.GetFirstChild<Columns>();
            bool isNewColumns = false;

            if (columns == null)
            {
                columns = new Columns();
                isNewColumns = true;
            }

            var columnList = columns.Elements<Column>().ToList();

            for (int i = 0; i < columnsWidth.Count; i++)
            {
                // double.MinValue resets the column to width 10.71 with CustomWidth off.
                if (columnsWidth[i] == double.MinValue)
                {
                    if (i < columnList.Count)
                    {
                        columnList[i].CustomWidth = false;
                        columnList[i].Width = 10.71;
                    }
                    else
                    {
                        columns.Append(new Column() { Width = 10.71, Min = (uint)i + 1, Max = (uint)i + 1 });
                    }
                }
                else
                {
                    if (i < columnList.Count)
                    {
                        columnList[i].CustomWidth = true;
                        columnList[i].Width = columnsWidth[i];
                    }
                    else
                    {
                        columns.Append(new Column() { Min = (uint)i + 1, Max = (uint)i + 1, Width = columnsWidth[i], CustomWidth = true });
                    }
                }
            }

            if (isNewColumns)
            {
                // A new Columns element must come before SheetData to keep the worksheet's schema
                // order.
                sheet.InsertBefore(columns, sheet.GetFirstChild<SheetData>());
            }
        }

        /// <summary>
        /// Calcule l'index d'une couleur par rapport au style de la couleur enregistrée dans le stylesheet
        /// La couleur doit être enregistrée dans le tableau pour fonctionner. (_colorTab)
        /// </summary>
        /// <param name="colorIndex"></param>
        /// <returns></returns>
        public uint GetStyleIndexForColorIndex(uint colorIndex)
        {
            // Indexes past the end wrap modulo the list size: with ten colors, index 12 maps to 2
            // and returns style 5. Cell format 5 uses font 3, which carries _colorTab[2]. An empty
            // list gives style 0, the normal format.
            if (_colorTab.IsNullOrEmpty() || colorIndex < 0)
                return 0;

            if (colorIndex >= _colorTab.Count)
                colorIndex = colorIndex % (uint)_colorTab.Count;

            return colorIndex + 3;//On commence à 3 car 0, 1 et 2 sont les styles standards pour les cellules du document (normale et dates)
        }

        /// <summary>
        /// The class has no finalizer, so the document is released only by an explicit Dispose or a
        /// using block.
        /// </summary>
        public void Dispose()
        {
            // Ne changez pas ce code. Placez le code de nettoyage dans la méthode 'Dispose(bool disposing)'
            Dispose(disposing: true);
        }

        /// <summary>
        /// Runs its cleanup once. The document is disposed and the string map cleared only when
        /// called with disposing true; overrides should call this base method.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (_document != null)
                        _document.Dispose();
                    _dicoSharedStringIndexer.Clear();
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// Builds the stylesheet whose positions the rest of the class relies on. Font 0 is the
        /// theme default and fonts 1 to N carry each _colorTab color. Cell format 0 is normal,
        /// format 1 uses fill 2, format 2 uses built-in date number format 14, and formats 3 onward
        /// pair with fonts 1 onward. An override must keep these positions, because
        /// CellDateFormatIndex and GetStyleIndexForColorIndex point at them.
        /// </summary>
        protected virtual void GenerateStylePartContent(WorkbookStylesPart part)
        {
            // Every prefix listed as Ignorable needs a namespace declaration, which the next three
            // lines add.
            Stylesheet stylesheet1 = new Stylesheet() { MCAttributes = new MarkupCompatibilityAttributes() { Ignorable = "x14ac x16r2" } };
            stylesheet1.AddNamespaceDeclaration("mc", "http://schemas.openxmlformats.org/markup-compatibility/2006");
            stylesheet1.AddNamespaceDeclaration("x14ac", "http://schemas.microsoft.com/office/spreadsheetml/2009/9/ac");
            stylesheet1.AddNamespaceDeclaration("x16r2", "http://schemas.microsoft.com/office/spreadsheetml/2015/02/main");

            Fonts fonts1 = new Fonts() { Count = (UInt32Value)8U, KnownFonts = true };

            Font font1 = new Font();
            FontSize fontSize1 = new FontSize() { Val = 11D };
            Color color1 = new Color() { Theme = (UInt32Value)1U };
            FontName fontName1 = new FontName() { Val = "Calibri" };
            FontFamilyNumbering fontFamilyNumbering1 = new FontFamilyNumbering() { Val = 2 };
            FontScheme fontScheme1 = new FontScheme() { Val = FontSchemeValues.Minor };

            font1.Append(fontSize1);
            font1.Append(color1);
            font1.Append(fontName1);
            font1.Append(fontFamilyNumbering1);
            font1.Append(fontScheme1);

            //fonts
            fonts1.Append(font1);
            // One font per color, in list order, after the default font, so color i sits at font i
            // + 1.
            for (int i = 0; i < _colorTab.Count; i++)
            {
                Font toAdd = new Font();
                FontSize fsize = new FontSize() { Val = 11D };
                Color color = new Color() { Rgb = _colorTab[i] };
                FontName fName = new FontName() { Val = "Calibri" };
                FontFamilyNumbering familyNumber = new FontFamilyNumbering() { Val = 2 };
                FontScheme fScheme = new FontScheme() { Val = FontSchemeValues.Minor };

                toAdd.Append(fsize);
                toAdd.Append(color);
                toAdd.Append(fName);
                toAdd.Append(familyNumber);
                toAdd.Append(fScheme);
                fonts1.Append(toAdd);
            }

            // The first two fills are the none and gray125 pair that SpreadsheetML files
            // customarily reserve; the solid theme-tinted fill at position 2 is the one cell
            // format 1 uses.
            Fills fills1 = new Fills() { Count = (UInt32Value)3U };

            Fill fill1 = new Fill();
            PatternFill patternFill1 = new PatternFill() { PatternType = PatternValues.None };
            fill1.Append(patternFill1);

            Fill fill2 = new Fill();
            PatternFill patternFill2 = new PatternFill() { PatternType = PatternValues.Gray125 };
            fill2.Append(patternFill2);

            Fill fill3 = new Fill();
            PatternFill patternFill3 = new PatternFill() { PatternType = PatternValues.Solid };
            ForegroundColor foregroundColor1 = new ForegroundColor() { Theme = (UInt32Value)5U, Tint = 0.39997558519241921D };
            BackgroundColor backgroundColor1 = new BackgroundColor() { Indexed = (UInt32Value)64U };

            patternFill3.Append(foregroundColor1);
            patternFill3.Append(backgroundColor1);

            fill3.Append(patternFill3);

            fills1.Append(fill1);
            fills1.Append(fill2);
            fills1.Append(fill3);

            //border
            Borders borders1 = new Borders() { Count = (UInt32Value)1U };

            Border border1 = new Border();
            LeftBorder leftBorder1 = new LeftBorder();
            RightBorder rightBorder1 = new RightBorder();
            TopBorder topBorder1 = new TopBorder();
            BottomBorder bottomBorder1 = new BottomBorder();
            DiagonalBorder diagonalBorder1 = new DiagonalBorder();

            border1.Append(leftBorder1);
            border1.Append(rightBorder1);
            border1.Append(topBorder1);
            border1.Append(bottomBorder1);
            border1.Append(diagonalBorder1);

            borders1.Append(border1);

            // This single cell style format is the base that FormatId 0 in each cell format refers
            // to, and the Normal cell style below points to it as well.
            CellStyleFormats cellStyleFormats1 = new CellStyleFormats() { Count = (UInt32Value)1U };
            CellFormat cellFormat1 = new CellFormat() { NumberFormatId = (UInt32Value)0U, FontId = (UInt32Value)0U, FillId = (UInt32Value)0U, BorderId = (UInt32Value)0U };
            cellStyleFormats1.Append(cellFormat1);

            CellFormats cellFormats1 = new CellFormats() { Count = (UInt32Value)(uint)(_colorTab.Count + 2) };
            CellFormat cellFormatNormal = new CellFormat() { NumberFormatId = (UInt32Value)0U, FontId = (UInt32Value)0U, FillId = (UInt32Value)0U, BorderId = (UInt32Value)0U, FormatId = (UInt32Value)0U };
            CellFormat cellFormatDate = new CellFormat() { NumberFormatId = (UInt32Value)0U, FontId = (UInt32Value)0U, FillId = (UInt32Value)2U, BorderId = (UInt32Value)0U, FormatId = (UInt32Value)0U, ApplyFill = true };//DateCellFormat
            CellFormat cellFormatDatefromExperience = new CellFormat() { NumberFormatId = 14, ApplyNumberFormat = true };

            cellFormats1.Append(cellFormatNormal);
            cellFormats1.Append(cellFormatDate);
            cellFormats1.Append(cellFormatDatefromExperience);
            // Format i + 3 uses font i + 1 because font 0 is the default; this is the offset
            // GetStyleIndexForColorIndex adds.
            for (int i = 0; i < _colorTab.Count; i++)
            {
                CellFormat toAdd = new CellFormat() { NumberFormatId = (UInt32Value)0U, FontId = (UInt32Value)(uint)(i + 1), FillId = (UInt32Value)0U, BorderId = (UInt32Value)0U, FormatId = (UInt32Value)0U };
                cellFormats1.Append(toAdd);
            }

            CellStyles cellStyles1 = new CellStyles() { Count = (UInt32Value)1U };
            CellStyle cellStyle1 = new CellStyle() { Name = "Normal", FormatId = (UInt32Value)0U, BuiltinId = (UInt32Value)0U };

            cellStyles1.Append(cellStyle1);
            DifferentialFormats differentialFormats1 = new DifferentialFormats() { Count = (UInt32Value)0U };
            TableStyles tableStyles1 = new TableStyles() { Count = (UInt32Value)0U, DefaultTableStyle = "TableStyleMedium2", DefaultPivotStyle = "PivotStyleLight16" };

            // Children are appended in the order the stylesheet schema requires: fonts, fills,
            // borders, cellStyleXfs, cellXfs, cellStyles, dxfs, tableStyles.
            stylesheet1.Append(fonts1);
            stylesheet1.Append(fills1);
            stylesheet1.Append(borders1);
            stylesheet1.Append(cellStyleFormats1);
            stylesheet1.Append(cellFormats1);
            stylesheet1.Append(cellStyles1);
            stylesheet1.Append(differentialFormats1);
            stylesheet1.Append(tableStyles1);

            part.Stylesheet = stylesheet1;
        }
    }
}
