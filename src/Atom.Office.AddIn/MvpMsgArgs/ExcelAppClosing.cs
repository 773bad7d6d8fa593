/*
 * Empty message argument that only signals that Excel is closing.
 */
using Microsoft.Office.Interop.Excel;

namespace Atom.Office.AddIn.MvpMsgArgs
{
    public class ExcelAppClosing
    {
        public ExcelAppClosing()
        {
        }
    }
}
