// Stand-in for Microsoft.Office.Interop.Excel _Workbook / Workbook, Sheets and Names: an in-memory
// workbook with its sheets, defined names, custom document properties and custom XML parts.
// Saving writes nothing to disk.
using System.Collections;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public abstract class _Workbook
    {
        internal _Workbook(Application app, string name)
        {
            Application = app;
            Name = name;
            Worksheets = new Sheets((Workbook)this);
        }

        public Application Application { get; }
        public string Name { get; private set; }
        public string Path { get; private set; } = "";
        public Sheets Worksheets { get; }
        public object ActiveSheet { get; internal set; }
        public Names Names { get; } = new Names();
        public DocumentProperties CustomDocumentProperties { get; } = new DocumentProperties();
        public CustomXMLParts CustomXMLParts { get; } = new CustomXMLParts();

        /// <summary>Raises WorkbookBeforeSave; the stand-in keeps the workbook in memory only.</summary>
        public void Save() => Application.OnWorkbookBeforeSave((Workbook)this);

        public void SaveAs(object Filename, params object[] options)
        {
            // The options, such as the file format, are ignored here.
            var file = Filename.ToString();
            Path = System.IO.Path.GetDirectoryName(file) ?? "";
            Name = System.IO.Path.GetFileName(file);
            Save();
        }

        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            // SaveChanges and Filename are ignored, so the workbook is dropped unsaved, whereas
            // Excel saves it when SaveChanges is true.
            Application.Workbooks.Items.Remove((Workbook)this);
            if (Application.ActiveWorkbook == this) Application.ActiveWorkbook = Application.Workbooks.Items.LastOrDefault();
        }
    }

    public sealed class Workbook : _Workbook
    {
        internal Workbook(Application app, string name) : base(app, name) { }
    }

    public class Sheets : IEnumerable
    {
        private readonly Workbook _wb;
        internal readonly List<Worksheet> Items = new();
        private int _created;
        internal Sheets(Workbook wb) { _wb = wb; }

        public IEnumerator GetEnumerator() => Items.GetEnumerator();

        /// <summary>A new sheet "SheetN", put before the active sheet as Excel does, and activated.</summary>
        public object Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            // Before, After, Count and Type are ignored here, whereas Excel places the sheet by
            // Before or After and adds Count sheets.
            var ws = new Worksheet(_wb, "Sheet" + ++_created);
            var at = Items.IndexOf(_wb.ActiveSheet as Worksheet);
            Items.Insert(at < 0 ? Items.Count : at, ws);
            ws.Activate();
            return ws;
        }
    }

    public class Names : List<Name>
    {
        public Name Add(object Name, object RefersTo, params object[] options)
        {
            // RefersTo must be a Range here, whereas Excel also accepts a formula string.
            var n = new Name(this) { Name = Name.ToString(), RefersToRange = (Range)RefersTo };
            Add(n);
            return n;
        }
    }

    public class NameBase
    {
        public string Name { get; set; }
    }

    public class Name : NameBase
    {
        private readonly Names _names;
        internal Name(Names names) { _names = names; }
        public Range RefersToRange { get; internal set; }
        public void Delete() => _names.Remove(this);
    }
}
