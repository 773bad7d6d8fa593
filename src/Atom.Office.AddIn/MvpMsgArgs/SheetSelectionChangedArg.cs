/*
 * Message argument carrying the newly selected Excel range with the ids of its workbook and
 * worksheet; the constructor takes the workbook id before the worksheet id.
 */
using Microsoft.Office.Interop.Excel;
using System;
using CoreExcel = Microsoft.Office.Core;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace Atom.Office.AddIn.MvpMsgArgs
{
    public class SheetSelectionChangedArg
    {
        public SheetSelectionChangedArg(Range range, string workbookId, string worksheetId)
        {
            Range = range;
            WorkbookId = workbookId;
            WorksheetId = worksheetId;
        }

        public Range Range { get; }
        public string WorkbookId { get;}
        public string WorksheetId { get;}
    }
}
