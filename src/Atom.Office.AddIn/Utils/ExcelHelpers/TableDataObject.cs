/*
 * Holds rows of T with named column definitions, each a display flag and a function that reads a
 * cell value from a row, plus an optional set of selected column names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Atom.Office.AddIn.Utils.ExcelHelpers
{
    public class TableDataObject<T>
    {
        public TableDataObject(string itemId, IEnumerable<T> data, Dictionary<string, (bool display, Func<T, object> valFunc)> columns, IEnumerable<string> selectedColumns = null)
        {
            ItemId = itemId;
            Data = data;
            Columns = columns;
            SelectedColumns = selectedColumns;
        }

        public string ItemId { get; }
        public IEnumerable<T> Data { get; }
        /// <summary>
        /// Count() enumerates Data again on each read, and a null Data or Columns counts as zero.
        /// </summary>
        public int RowCount => Data?.Count() ?? 0;
        public int ColCount => Columns?.Count ?? 0;
        public Dictionary<string, (bool display, Func<T, object> valFunc)> Columns { get; }
        public IEnumerable<string> SelectedColumns { get; }
    }
}
