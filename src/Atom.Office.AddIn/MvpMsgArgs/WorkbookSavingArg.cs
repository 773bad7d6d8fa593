/*
 * Message argument carrying the id of a workbook that is being saved.
 */
using Microsoft.Office.Interop.Excel;
using CoreExcel = Microsoft.Office.Core;

namespace Atom.Office.AddIn.MvpMsgArgs
{
    public class WorkbookSavingArg
    {
        public WorkbookSavingArg(string workbookId)
        {
            WorkbookId = workbookId;
        }

        public string WorkbookId { get;}
    }
}
