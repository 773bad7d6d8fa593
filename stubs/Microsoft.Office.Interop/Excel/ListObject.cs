// Stand-in for Microsoft.Office.Interop.Excel ListObjects / ListObject / ListRows / ListColumns:
// tables of an in-memory sheet, kept as a rectangle (with or without a header row) over the cell
// store. Adding or deleting a row / column shifts the cells below / to the right, as Excel does.
using System.Collections;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlListObjectSourceType { xlSrcRange = 1 }
    public enum XlYesNoGuess { xlGuess = 0, xlYes = 1, xlNo = 2 }

    public class ListObjects : IEnumerable
    {
        private readonly _Worksheet _ws;
        internal readonly List<ListObject> Items = new();
        internal ListObjects(_Worksheet ws) { _ws = ws; }

        public IEnumerator GetEnumerator() => Items.GetEnumerator();

        public ListObject Add(XlListObjectSourceType SourceType = XlListObjectSourceType.xlSrcRange, object Source = null, object LinkSource = null,
            XlYesNoGuess XlListObjectHasHeaders = XlYesNoGuess.xlGuess, object Destination = null, object TableStyleName = null)
        {
            var r = (Range)Source;
            // xlGuess counts as having a header row here, whereas Excel guesses from the cells of
            // Source.
            var t = new ListObject(_ws, r.R1, r.C1, r.R2, r.C2, XlListObjectHasHeaders != XlYesNoGuess.xlNo) { Name = "Table" + (Items.Count + 1) };
            Items.Add(t);
            return t;
        }
    }

    public class ListObject
    {
        internal readonly _Worksheet Sheet;
        internal int R1, C1, R2, C2;
        private readonly bool _headers;

        internal ListObject(_Worksheet sheet, int r1, int c1, int r2, int c2, bool headers)
        {
            Sheet = sheet; R1 = r1; C1 = c1; R2 = r2; C2 = c2; _headers = headers;
        }

        internal int FirstBodyRow => _headers ? R1 + 1 : R1;
        public string Name { get; set; }
        public Range Range => new Range(Sheet, R1, C1, R2, C2);
        public Range HeaderRowRange => _headers ? new Range(Sheet, R1, C1, R1, C2) : null;
        /// <summary>Null when the table has no body row.</summary>
        public Range DataBodyRange => R2 >= FirstBodyRow ? new Range(Sheet, FirstBodyRow, C1, R2, C2) : null;
        public ListRows ListRows => new ListRows(this);
        public ListColumns ListColumns => new ListColumns(this);

        public void Resize(Range range)
        {
            R1 = range.R1; C1 = range.C1; R2 = range.R2; C2 = range.C2;
        }
    }

    public class ListRows
    {
        private readonly ListObject _t;
        internal ListRows(ListObject t) { _t = t; }

        public int Count => _t.R2 - _t.FirstBodyRow + 1;
        /// <summary>
        /// There is no bounds check, so an index past Count gives a row outside the table, whereas
        /// Excel throws.
        /// </summary>
        public ListRow this[int index] => new ListRow(_t, _t.FirstBodyRow + index - 1);

        /// <summary>A new empty row at the end of the table.</summary>
        public ListRow Add(object Position = null, object AlwaysInsert = null)
        {
            // Position is ignored and the row always goes after the last one, whereas Excel
            // inserts it at Position when one is given.
            _t.Sheet.Shift(true, _t.R2 + 1, _t.C1, _t.C2, 1);
            return new ListRow(_t, ++_t.R2);
        }
    }

    public class ListRow
    {
        private readonly ListObject _t;
        private readonly int _row;
        internal ListRow(ListObject t, int row) { _t = t; _row = row; }

        public Range Range => new Range(_t.Sheet, _row, _t.C1, _row, _t.C2);

        public void Delete()
        {
            foreach (var c in Enumerable.Range(_t.C1, _t.C2 - _t.C1 + 1)) _t.Sheet.Store.Remove((_row, c));
            _t.Sheet.Shift(true, _row + 1, _t.C1, _t.C2, -1);
            _t.R2--;
        }
    }

    public class ListColumns
    {
        private readonly ListObject _t;
        internal ListColumns(ListObject t) { _t = t; }

        public int Count => _t.C2 - _t.C1 + 1;
        public ListColumn this[int index] => new ListColumn(_t, _t.C1 + index - 1);
    }

    public class ListColumn
    {
        private readonly ListObject _t;
        private readonly int _col;
        internal ListColumn(ListObject t, int col) { _t = t; _col = col; }

        public Range Range => new Range(_t.Sheet, _t.R1, _col, _t.R2, _col);

        public void Delete()
        {
            foreach (var r in Enumerable.Range(_t.R1, _t.R2 - _t.R1 + 1)) _t.Sheet.Store.Remove((r, _col));
            _t.Sheet.Shift(false, _col + 1, _t.R1, _t.R2, -1);
            _t.C2--;
        }
    }
}
