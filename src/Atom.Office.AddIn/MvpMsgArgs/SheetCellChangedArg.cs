/*
 * Message argument carrying a changed Excel range together with the ids of its workbook and
 * worksheet; the constructor takes the workbook id before the worksheet id.
 */
using Microsoft.Office.Interop.Excel;
using System;
using CoreExcel = Microsoft.Office.Core;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace Atom.Office.AddIn.MvpMsgArgs
{
    public class SheetCellChangedArg
    {
        public SheetCellChangedArg(Range range, string workbookId, string worksheetId)
        {
            Range = range;
            WorksheetId = worksheetId;
            WorkbookId = workbookId;
        }

        public Range Range { get; }
        public string WorksheetId { get;}
        public string WorkbookId { get;}
    }
}
