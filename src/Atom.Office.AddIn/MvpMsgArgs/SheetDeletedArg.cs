/*
 * Message argument naming a deleted worksheet by its workbook id and worksheet id, both passed as
 * strings.
 */
using Microsoft.Office.Interop.Excel;
using CoreExcel = Microsoft.Office.Core;

namespace Atom.Office.AddIn.MvpMsgArgs
{
    public class SheetDeletedArg
    {
        public SheetDeletedArg(string workbookId, string worksheetId)
        {
            WorksheetId = worksheetId;
            WorkbookId = workbookId;
        }

        public string WorksheetId { get;}
        public string WorkbookId { get;}
    }
}
