// Stand-in for Microsoft.Office.Interop.Excel _Worksheet / Worksheet and CustomProperties: an
// in-memory sheet whose cells live in a dictionary keyed by (row, column), with its tables,
// custom properties and current selection.
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    public abstract class _Worksheet
    {
        internal const int MaxRow = 1048576, MaxCol = 16384;
        internal readonly Dictionary<(int Row, int Col), object> Store = new();
        internal readonly Workbook Book;

        internal _Worksheet(Workbook book, string name)
        {
            Book = book;
            Name = name;
            ListObjects = new ListObjects(this);
            Selection = new Range(this, 1, 1, 1, 1);
        }

        public string Name { get; set; }
        public object Parent => Book;
        public CustomProperties CustomProperties { get; } = new CustomProperties();
        public ListObjects ListObjects { get; }
        internal Range Selection { get; set; }

        /// <summary>The whole sheet; indexed as Cells[row, col] or by address / name as Range["A1:B2"].</summary>
        public Range Cells => new Range(this, 1, 1, MaxRow, MaxCol);
        public Range Range => Cells;

        /// <summary>
        /// Only cells holding a value count here, whereas Excel's UsedRange also takes in cells
        /// that carry only formatting.
        /// </summary>
        public Range UsedRange => Store.Count == 0 ? new Range(this, 1, 1, 1, 1)
            : new Range(this, Store.Keys.Min(k => k.Row), Store.Keys.Min(k => k.Col), Store.Keys.Max(k => k.Row), Store.Keys.Max(k => k.Col));

        public void Activate()
        {
            Book.ActiveSheet = this;
            Book.Application.ActiveWorkbook = Book;
            Book.Application.OnSheetActivate(this);
        }

        public void Delete()
        {
            // The only sheet can be removed here, leaving ActiveSheet null, whereas Excel refuses
            // to delete a workbook's last visible sheet.
            Book.Application.OnSheetBeforeDelete(this);
            Book.Worksheets.Items.Remove((Worksheet)this);
            if (Book.ActiveSheet == this) Book.ActiveSheet = Book.Worksheets.Items.FirstOrDefault();
        }

        /// <summary>A defined name of the workbook, else an A1 address ("B2", "$A$1:$C$3", "Sheet1!A1", "2:5", "A:C").</summary>
        internal Range Resolve(string reference)
        {
            var name = Book.Names.FirstOrDefault(n => string.Equals(n.Name, reference, StringComparison.OrdinalIgnoreCase));
            if (name != null) return name.RefersToRange;
            var parts = reference.Substring(reference.IndexOf('!') + 1).Replace("$", "").Split(':');
            if (parts.Length > 2) throw new ArgumentException("Invalid reference: " + reference);
            var (r1, c1) = Cell(parts[0], true, parts.Length == 2);
            var (r2, c2) = Cell(parts[^1], false, parts.Length == 2);
            return new Range(this, Math.Min(r1, r2), Math.Min(c1, c2), Math.Max(r1, r2), Math.Max(c1, c2));
        }

        private static (int, int) Cell(string s, bool start, bool wholeAllowed)
        {
            var m = Regex.Match(s, "^([A-Za-z]{0,3})([0-9]{0,7})$");
            var letters = m.Groups[1].Value;
            var digits = m.Groups[2].Value;
            if (!m.Success || (letters == "" || digits == "") && !wholeAllowed || letters == "" && digits == "")
                throw new ArgumentException("Invalid reference: " + s);
            var col = 0;
            foreach (var ch in letters.ToUpperInvariant()) col = col * 26 + ch - 'A' + 1;
            var row = digits == "" ? 0 : int.Parse(digits);
            if (row > MaxRow || col > MaxCol || digits != "" && row == 0) throw new ArgumentException("Invalid reference: " + s);
            return (row == 0 ? (start ? 1 : MaxRow) : row, col == 0 ? (start ? 1 : MaxCol) : col);
        }

        /// <summary>Moves the cells from index 'from' on (rows, or columns) by delta, within lo..hi of the other axis.</summary>
        internal void Shift(bool rows, int from, int lo, int hi, int delta)
        {
            var moved = Store.Where(e => (rows ? e.Key.Row : e.Key.Col) >= from && (rows ? e.Key.Col : e.Key.Row) is var o && o >= lo && o <= hi).ToList();
            foreach (var e in moved) Store.Remove(e.Key);
            foreach (var e in moved) Store[rows ? (e.Key.Row + delta, e.Key.Col) : (e.Key.Row, e.Key.Col + delta)] = e.Value;
        }
    }

    public sealed class Worksheet : _Worksheet
    {
        internal Worksheet(Workbook book, string name) : base(book, name) { }
    }

    public class CustomProperties : List<CustomProperty>
    {
        public CustomProperty Add(string Name, object Value)
        {
            var p = new CustomProperty { Name = Name, Value = Value };
            Add(p);
            return p;
        }
    }

    public class CustomProperty
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }
}
