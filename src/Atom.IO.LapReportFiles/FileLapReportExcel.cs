/*
 * Loads the first worksheet of an .XLSX workbook, turns it into semicolon-separated text in
 * memory, and returns a StreamReader over that text.
 */
using System.IO;
using System.Linq;
using System.Text;
using Atom.Core;
using Atom.IO.OfficeFiles;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Atom.IO.LapReportFiles
{
    public class FileLapReportExcel : FileLapReportBase
    {
        private string _data;

        public FileLapReportExcel()
        {
            FileExtension = ".XLSX";
        }

        /// <summary>
        /// Returns null when the workbook can't be opened or has no sheet.
        /// </summary>
        protected override StreamReader GetStreamReader()
        {
            OpenXmlHelper? openXmlHelper = new OpenXmlHelper();

            if (openXmlHelper.OpenExcelDocument(this.FilePath, false) == false)
            {
                return null;
            }

            var sheetNames = openXmlHelper.GetExcelSheets();
            if (sheetNames.IsNullOrEmpty())
            {
                Logger.Warn("No sheet into the Excel file.");
                return null;
            }

            var sheet = openXmlHelper.GetExcelSheet(sheetNames.First()); 

            var rows = openXmlHelper.GetRows(sheet);

            _data = string.Empty;
            foreach (Row row in rows)
            {
                var cells = openXmlHelper.GetCells(row);

                // Cells absent from the row are filled in: with previousIndex 1 and a cell at
                // index 3, two ';' are written first, and previousIndex becomes 4. Every cell is
                // followed by ';' and every row ends with a newline.
                int previousIndex = 1;

                foreach (Cell cell in cells)
                {
                    var cellIndex = openXmlHelper.GetIndexFromCellReference(cell.CellReference).Item2;
                    if (cellIndex > previousIndex)
                    {
                        _data += new string(';', cellIndex - previousIndex);
                    }

                    previousIndex = cellIndex + 1;
                    var cellValue = openXmlHelper.GetCellValue(cell);
                    _data += cellValue + ';';
                }

                _data += '\n';
            }

            openXmlHelper.CloseDocument();

            // The text is encoded as UTF-8, and the reader reads it from a memory stream.
            return new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(_data)));
        }
    }
}
