// Stand-in for Microsoft.Office.Interop.Excel.Application (the Excel host program, automation side):
// an in-memory Excel holding workbooks, the active workbook/sheet and the selection, raising the
// application events the add-in subscribes to. No window, no files, no calculation.
using System.Collections;

namespace Microsoft.Office.Interop.Excel
{
    public delegate void AppEvents_SheetBeforeDeleteEventHandler(object Sh);
    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookBeforeSaveEventHandler(Workbook Wb, bool SaveAsUI, ref bool Cancel);
    public delegate void AppEvents_SheetChangeEventHandler(object Sh, Range Target);
    public delegate void AppEvents_SheetSelectionChangeEventHandler(object Sh, Range Target);
    public delegate void AppEvents_SheetActivateEventHandler(object Sh);

    public enum XlReferenceStyle { xlA1 = 1 }
    public enum XlWindowState { xlMinimized = -4140 }
    public enum XlFileFormat { xlWorkbookNormal = -4143 }
    public enum XlSaveAsAccessMode { xlExclusive = 3 }

    public class Application
    {
        public Application() { Workbooks = new Workbooks(this); }

        public Workbooks Workbooks { get; }
        public AddIns AddIns { get; } = new AddIns();
        public Windows Windows { get; } = new Windows();
        public Workbook ActiveWorkbook { get; internal set; }
        public object ActiveSheet => ActiveWorkbook?.ActiveSheet;
        public Sheets Worksheets => ActiveWorkbook?.Worksheets;
        public object Selection => (ActiveSheet as _Worksheet)?.Selection;
        public Range ActiveCell => (Selection as Range)?.Cells[1, 1];
        /// <summary>
        /// This is always 0 here, whereas Excel gives the handle of its main window.
        /// </summary>
        public int Hwnd => 0;
        public bool Visible { get; set; }
        public bool Interactive { get; set; } = true;
        public bool DisplayAlerts { get; set; } = true;
        public bool EnableEvents { get; set; } = true;
        public bool AskToUpdateLinks { get; set; } = true;
        public XlWindowState WindowState { get; set; }

        public event AppEvents_SheetBeforeDeleteEventHandler SheetBeforeDelete;
        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        public event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
        public event AppEvents_SheetChangeEventHandler SheetChange;
        public event AppEvents_SheetSelectionChangeEventHandler SheetSelectionChange;
        public event AppEvents_SheetActivateEventHandler SheetActivate;

        public void Quit()
        {
            // This only closes every workbook without saving, and the object stays usable, whereas
            // Excel itself exits on Quit.
            foreach (var wb in Workbooks.Items.ToArray()) wb.Close(false);
        }

        // Excel raises its events only while EnableEvents is true.
        internal void OnSheetBeforeDelete(_Worksheet sh) { if (EnableEvents) SheetBeforeDelete?.Invoke(sh); }
        internal void OnWorkbookOpen(Workbook wb) { if (EnableEvents) WorkbookOpen?.Invoke(wb); }
        /// <summary>
        /// SaveAsUI is always false here, whereas Excel passes true when its Save As dialog is to
        /// be shown.
        /// </summary>
        internal bool OnWorkbookBeforeSave(Workbook wb) { var cancel = false; if (EnableEvents) WorkbookBeforeSave?.Invoke(wb, false, ref cancel); return cancel; }
        internal void OnSheetChange(_Worksheet sh, Range r) { if (EnableEvents) SheetChange?.Invoke(sh, r); }
        internal void OnSheetSelectionChange(_Worksheet sh, Range r) { if (EnableEvents) SheetSelectionChange?.Invoke(sh, r); }
        internal void OnSheetActivate(_Worksheet sh) { if (EnableEvents) SheetActivate?.Invoke(sh); }
    }

    public class Workbooks : IEnumerable
    {
        private readonly Application _app;
        internal readonly List<Workbook> Items = new();
        private int _created;
        internal Workbooks(Application app) { _app = app; }

        public int Count => Items.Count;
        public IEnumerator GetEnumerator() => Items.GetEnumerator();

        /// <summary>A new workbook "BookN" with one empty sheet "Sheet1"; it becomes the active workbook.</summary>
        public Workbook Add(object Template = null)
        {
            // Template is ignored here, whereas Excel bases the new workbook on that file or sheet
            // type.
            var wb = new Workbook(_app, "Book" + ++_created);
            Items.Add(wb);
            wb.Worksheets.Add();
            return wb;
        }

        /// <summary>The stand-in reads no files.</summary>
        public Workbook Open(string Filename, params object[] options) =>
            throw new NotSupportedException("The Excel stand-in does not read workbook files: " + Filename);
    }

    public class AddIns : List<AddIn>
    {
        public AddIn Add(string Filename, object CopyFile = null)
        {
            var addIn = new AddIn { FullName = Filename };
            Add(addIn);
            return addIn;
        }
    }

    public class AddIn
    {
        public string FullName { get; internal set; }
        public bool Installed { get; set; }
    }

    public class Windows
    {
        private readonly Dictionary<string, Window> _windows = new();
        /// <summary>
        /// Any key gives a window, created on first use, whereas Excel's Windows collection throws
        /// for a window that does not exist.
        /// </summary>
        public Window this[object index] => _windows.TryGetValue(index.ToString(), out var w) ? w : _windows[index.ToString()] = new Window();
    }

    public class Window
    {
        public bool Visible { get; set; } = true;
    }
}
