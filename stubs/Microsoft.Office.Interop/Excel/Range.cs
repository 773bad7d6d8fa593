// Stand-in for Microsoft.Office.Interop.Excel.Range: a rectangle of cells of an in-memory sheet.
// Value / Value2 / Formula read and write the sheet's cell store (a multi-cell read gives a 1-based
// object[,] as Excel does); writing raises the application's SheetChange. No calculation: a formula
// is kept as text. Interior and Font take values but render nothing.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlSearchOrder { xlByRows = 1, xlByColumns = 2 }
    public enum XlSearchDirection { xlNext = 1, xlPrevious = 2 }

    public class Range
    {
        internal readonly _Worksheet Sheet;
        internal readonly int R1, C1, R2, C2;
        private readonly char _kind; // 'c' cells, 'r' rows, 'l' columns: how the indexer and Count see it

        internal Range(_Worksheet sheet, int r1, int c1, int r2, int c2, char kind = 'c')
        {
            Sheet = sheet; R1 = r1; C1 = c1; R2 = r2; C2 = c2; _kind = kind;
        }

        public object Parent => Sheet;
        public int Row => R1;
        public int Column => C1;
        public int Count => _kind == 'r' ? R2 - R1 + 1 : _kind == 'l' ? C2 - C1 + 1 : (R2 - R1 + 1) * (C2 - C1 + 1);
        public Range Cells => new Range(Sheet, R1, C1, R2, C2);
        public Range Rows => new Range(Sheet, R1, C1, R2, C2, 'r');
        public Range Columns => new Range(Sheet, R1, C1, R2, C2, 'l');
        public Interior Interior { get; } = new Interior();
        public Font Font { get; } = new Font();

        /// <summary>
        /// [row, col] (1-based, relative to this range), [index] of a row / column / cell, or
        /// [address-or-name, address-or-name] / [Range, Range] for the rectangle spanning both.
        /// </summary>
        public Range this[object index, object index2 = null]
        {
            get
            {
                if (index is string || index is Range)
                {
                    var a = index as Range ?? Sheet.Resolve((string)index);
                    var b = Absent(index2) ? a : index2 as Range ?? Sheet.Resolve((string)index2);
                    return new Range(Sheet, Math.Min(a.R1, b.R1), Math.Min(a.C1, b.C1), Math.Max(a.R2, b.R2), Math.Max(a.C2, b.C2));
                }
                var i = Convert.ToInt32(index);
                if (_kind == 'r') return new Range(Sheet, R1 + i - 1, C1, R1 + i - 1, C2);
                if (_kind == 'l') return new Range(Sheet, R1, C1 + i - 1, R2, C1 + i - 1);
                if (!Absent(index2)) return Cell(R1 + i - 1, C1 + Convert.ToInt32(index2) - 1);
                var width = C2 - C1 + 1;
                return Cell(R1 + (i - 1) / width, C1 + (i - 1) % width);
            }
        }

        /// <summary>Resize[rows, cols] from the top-left cell; an omitted size keeps the current one.</summary>
        public Indexer Resize => new Indexer((r, c) => new Range(Sheet, R1, C1,
            R1 + (Absent(r) ? R2 - R1 + 1 : Convert.ToInt32(r)) - 1, C1 + (Absent(c) ? C2 - C1 + 1 : Convert.ToInt32(c)) - 1));

        public object Value { get => Read(); set => Write(value); }
        public object Value2 { get => Read(); set => Write(value); }
        public object Formula { get => Read(); set => Write(value); }
        public void set_Value(object RangeValueDataType, object value) => Write(value);

        /// <summary>Absolute A1 address: "$A$1", "$A$1:$C$3", whole rows "$1:$3", whole columns "$A:$C".</summary>
        public string Address =>
            C1 == 1 && C2 == _Worksheet.MaxCol ? $"${R1}:${R2}"
            : R1 == 1 && R2 == _Worksheet.MaxRow ? $"${Col(C1)}:${Col(C2)}"
            : $"${Col(C1)}${R1}" + (R1 == R2 && C1 == C2 ? "" : $":${Col(C2)}${R2}");

        public string get_Address(object RowAbsolute = null, object ColumnAbsolute = null, XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1, object External = null, object RelativeTo = null) => Address;

        /// <summary>The table holding this range's top-left cell, or null.</summary>
        public ListObject ListObject => Sheet.ListObjects.Items.FirstOrDefault(t => R1 >= t.R1 && R1 <= t.R2 && C1 >= t.C1 && C1 <= t.C2);

        public void Clear()
        {
            foreach (var key in Sheet.Store.Keys.Where(Contains).ToList()) Sheet.Store.Remove(key);
            Sheet.Book.Application.OnSheetChange(Sheet, this);
        }

        public object AutoFit() => true;

        /// <summary>Makes this range the sheet's selection and raises SheetSelectionChange.</summary>
        public void Select()
        {
            Sheet.Selection = this;
            Sheet.Book.Application.OnSheetSelectionChange(Sheet, this);
        }

        /// <summary>The first (xlNext) or last (xlPrevious) non-empty cell whose text equals What ("*" matches any).</summary>
        public Range Find(object What, object After = null, object LookIn = null, object LookAt = null, object SearchOrder = null,
            XlSearchDirection SearchDirection = XlSearchDirection.xlNext, object MatchCase = null, object MatchByte = null, object SearchFormat = null)
        {
            var byRows = !(SearchOrder is XlSearchOrder o && o == XlSearchOrder.xlByColumns);
            var hits = Sheet.Store.Where(e => Contains(e.Key) && (What as string == "*" || string.Equals(e.Value?.ToString(), What?.ToString(),
                    MatchCase is true ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase)))
                .Select(e => e.Key).OrderBy(k => byRows ? k.Row : k.Col).ThenBy(k => byRows ? k.Col : k.Row).ToList();
            if (hits.Count == 0) return null;
            var hit = SearchDirection == XlSearchDirection.xlPrevious ? hits[^1] : hits[0];
            return Cell(hit.Row, hit.Col);
        }

        private Range Cell(int r, int c) => new Range(Sheet, r, c, r, c);
        private bool Contains((int Row, int Col) k) => k.Row >= R1 && k.Row <= R2 && k.Col >= C1 && k.Col <= C2;
        private static bool Absent(object o) => o == null || o is System.Reflection.Missing;

        private static string Col(int c)
        {
            var s = "";
            for (; c > 0; c = (c - 1) / 26) s = (char)('A' + (c - 1) % 26) + s;
            return s;
        }

        private object Read()
        {
            if (R1 == R2 && C1 == C2) return Sheet.Store.GetValueOrDefault((R1, C1));
            var values = Array.CreateInstance(typeof(object), new[] { R2 - R1 + 1, C2 - C1 + 1 }, new[] { 1, 1 });
            foreach (var e in Sheet.Store.Where(e => Contains(e.Key))) values.SetValue(e.Value, e.Key.Row - R1 + 1, e.Key.Col - C1 + 1);
            return values;
        }

        /// <summary>A 2D array fills the cells it covers, a 1D array each row, a single value every cell.</summary>
        private void Write(object value)
        {
            var a = value as Array;
            var rows = a?.Rank == 2 ? Math.Min(R2 - R1 + 1, a.GetLength(0)) : R2 - R1 + 1;
            var cols = a == null ? C2 - C1 + 1 : Math.Min(C2 - C1 + 1, a.GetLength(a.Rank - 1));
            for (var i = 0; i < rows; i++)
                for (var j = 0; j < cols; j++)
                {
                    var v = a == null ? value : a.Rank == 2 ? a.GetValue(a.GetLowerBound(0) + i, a.GetLowerBound(1) + j) : a.GetValue(a.GetLowerBound(0) + j);
                    if (v == null || v as string == "") Sheet.Store.Remove((R1 + i, C1 + j));
                    else Sheet.Store[(R1 + i, C1 + j)] = v;
                }
            Sheet.Book.Application.OnSheetChange(Sheet, this);
        }
    }

    /// <summary>Carries an indexed property such as Range.Resize[rows, cols].</summary>
    public class Indexer
    {
        private readonly Func<object, object, Range> _get;
        internal Indexer(Func<object, object, Range> get) { _get = get; }
        public Range this[object a, object b = null] => _get(a, b);
    }

    public class Interior
    {
        public object Color { get; set; }
    }

    public class Font
    {
        public object Bold { get; set; }
        public object Italic { get; set; }
        public object Color { get; set; }
    }
}
