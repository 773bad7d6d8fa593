// Stand-in for the third-party WPF data grid: holds columns, view, format conditions and the
// bound rows, and raises ItemsSourceChanged; no rendering, printing or export, empty layouts.
// Also the list box drag-and-drop manager, attached and bindable, that never drags.
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using DevExpress.Xpf.Editors;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid.DragDrop")]

namespace DevExpress.Xpf.Grid
{
    public enum ColumnSortMode { Default, Value, DisplayText, Custom }
    public enum MultiSelectMode { None, Row, Cell, MultipleRow }

    public class GridColumn : FrameworkContentElement
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(object), typeof(GridColumn));

        public string FieldName { get; set; }
        public ColumnSortMode SortMode { get; set; }
        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public bool Visible { get; set; } = true;
        public double Width { get; set; }
        public Type DataType { get; set; }
        public Style CellStyle { get; set; }
    }

    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
        public GridColumn GetColumnByFieldName(string fieldName) => this.FirstOrDefault(c => c.FieldName == fieldName);
    }

    public class Format
    {
        public Brush Background { get; set; }
    }

    public class FormatCondition
    {
        public string FieldName { get; set; }
        public string Expression { get; set; }
        public bool ApplyToRow { get; set; }
        public bool AnimateTransition { get; set; }
        public Format Format { get; set; }
    }

    public class CustomComboBoxItem
    {
        public object DisplayValue { get; set; }
    }

    /// <summary>Rows of the grid; the stand-in neither filters nor sorts.</summary>
    public class GridDataController
    {
        readonly GridControl _grid;
        internal GridDataController(GridControl grid) { _grid = grid; }
        public IList GetAllFilteredAndSortedRows() => (_grid.ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
    }

    public class ItemsSourceChangedEventArgs : EventArgs { }

    public class CustomColumnSortEventArgs : EventArgs
    {
        public GridColumn Column { get; set; }
        public object Value1 { get; set; }
        public object Value2 { get; set; }
        public int Result { get; set; }
        public bool Handled { get; set; }
    }

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public GridColumn Column { get; set; }
        public string DisplayText { get; set; }
    }

    public class CustomCellAppearanceEventArgs : EventArgs
    {
        public GridColumn Column { get; set; }
        public object ConditionalValue { get; set; }
        public object Result { get; set; }
        public bool Handled { get; set; }
    }

    public class FilterPopupEventArgs : EventArgs
    {
        public GridColumn Column { get; set; }
        public ComboBoxEdit ComboBoxEdit { get; set; }
    }

    public class CompleteRecordDragDropEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public class CellValueChangedEventArgs : EventArgs
    {
        public GridColumn Column { get; set; }
    }

    public class GridCellValidationEventArgs : EventArgs { }

    public class GridRowValidationEventArgs : EventArgs
    {
        public bool IsValid { get; set; } = true;
    }

    public class TableViewHitInfo
    {
        public int RowHandle { get; set; }
    }

    public class RowDoubleClickEventArgs : EventArgs
    {
        public TableViewHitInfo HitInfo { get; set; }
    }

    public delegate void ItemsSourceChangedEventHandler(object sender, ItemsSourceChangedEventArgs e);
    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);
    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);
    public delegate void CustomCellAppearanceEventHandler(object sender, CustomCellAppearanceEventArgs e);
    public delegate void FilterPopupEventHandler(object sender, FilterPopupEventArgs e);
    public delegate void CompleteRecordDragDropEventHandler(object sender, CompleteRecordDragDropEventArgs e);
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
    public delegate void GridCellValidationEventHandler(object sender, GridCellValidationEventArgs e);
    public delegate void GridRowValidationEventHandler(object sender, GridRowValidationEventArgs e);
    public delegate void RowDoubleClickEventHandler(object sender, RowDoubleClickEventArgs e);

    public class DataViewBase : Control
    {
        internal GridControl Grid { get; set; }
        /// <summary>
        /// Shows no preview window in this stub, while the library's view opens a print preview
        /// dialog owned by the given window.
        /// </summary>
        public void ShowPrintPreviewDialog(Window owner) { }
        /// <summary>
        /// Writes no file here, while the library exports the view's rows to an XLSX file at the
        /// given path.
        /// </summary>
        public void ExportToXlsx(string filePath, DevExpress.XtraPrinting.XlsxExportOptions options) { }
    }

    /// <summary>Report generation reads the grid's columns through the view.</summary>
    public class TableView : DataViewBase, DevExpress.XtraExport.Helpers.IGridViewFactory<Printing.ColumnWrapper, Printing.RowBaseWrapper>
    {
        public IEnumerable<Printing.ColumnWrapper> GetAllColumns() => Grid?.Columns.Select(c => new Printing.ColumnWrapper(c)) ?? Enumerable.Empty<Printing.ColumnWrapper>();
        public ObservableCollection<FormatCondition> FormatConditions { get; } = new();
        /// <summary>
        /// Leaves each column width as it is, while the library sizes the columns to fit their
        /// content.
        /// </summary>
        public void BestFitColumns() { }
        /// <summary>
        /// Always true in this stub, which has no cell editing, while the library gives false when
        /// a pending edit cannot be committed, as when validation fails.
        /// </summary>
        public bool CommitEditing() => true;
        public event CellValueChangedEventHandler CellValueChanging;
        public event CompleteRecordDragDropEventHandler CompleteRecordDragDrop;
        public event CustomCellAppearanceEventHandler CustomCellAppearance;
        public event FilterPopupEventHandler ShowFilterPopup;
        public event GridCellValidationEventHandler ValidateCell;
        public event GridRowValidationEventHandler ValidateRow;
        public event RowDoubleClickEventHandler RowDoubleClick;
    }

    /// <summary>Setting ItemsSource raises ItemsSourceChanged; saved layouts are empty.</summary>
    public class GridControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(GridControl),
            new PropertyMetadata(null, (d, e) => ((GridControl)d).ItemsSourceChanged?.Invoke(d, new ItemsSourceChangedEventArgs())));
        public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register(nameof(CurrentItem), typeof(object), typeof(GridControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(nameof(SelectedItems), typeof(IList), typeof(GridControl));

        public GridControl() { DataController = new GridDataController(this); }

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public object CurrentItem { get => GetValue(CurrentItemProperty); set => SetValue(CurrentItemProperty, value); }
        /// <summary>Bound to a list, the selected rows are kept in that list.</summary>
        public IList SelectedItems { get => (IList)GetValue(SelectedItemsProperty); set => SetValue(SelectedItemsProperty, value); }
        public MultiSelectMode SelectionMode { get; set; }
        public GridColumnCollection Columns { get; } = new();
        DataViewBase _view;
        public DataViewBase View { get => _view; set { _view = value; if (value != null) value.Grid = this; } }
        public Type DesignTimeDataObjectType { get; set; }
        public GridDataController DataController { get; }
        public event ItemsSourceChangedEventHandler ItemsSourceChanged;
        public event CustomColumnSortEventHandler CustomColumnSort;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        /// <summary>
        /// Both calls do nothing here, while in the library they suspend and then resume the grid's
        /// data updates and must be paired.
        /// </summary>
        public void BeginDataUpdate() { }
        public void EndDataUpdate() { }
        /// <summary>
        /// Writes nothing to the stream and restores nothing from it, while the library saves and
        /// reloads the grid's layout as XML.
        /// </summary>
        public void SaveLayoutToStream(Stream stream) { }
        public void RestoreLayoutFromStream(Stream stream) { }
    }
}

namespace DevExpress.Xpf.Grid.DragDrop
{
    public class ListBoxDroppedEventArgs : EventArgs { }

    public delegate void ListBoxDroppedEventHandler(object sender, ListBoxDroppedEventArgs e);

    /// <summary>
    /// Attached to a control through DragDropManager. A Freezable, so its bindings reach the
    /// control's names and data. The stand-in drags nothing and so never raises Dropped.
    /// </summary>
    public abstract class DragDropManagerBase : Freezable
    {
        public static readonly DependencyProperty DragDropManagerProperty = DependencyProperty.RegisterAttached("DragDropManager", typeof(DragDropManagerBase), typeof(DragDropManagerBase));
        public static readonly DependencyProperty AllowDragProperty = DependencyProperty.Register(nameof(AllowDrag), typeof(bool), typeof(DragDropManagerBase), new PropertyMetadata(true));
        public static readonly DependencyProperty AllowDropProperty = DependencyProperty.Register(nameof(AllowDrop), typeof(bool), typeof(DragDropManagerBase), new PropertyMetadata(true));
        public static DragDropManagerBase GetDragDropManager(DependencyObject d) => (DragDropManagerBase)d.GetValue(DragDropManagerProperty);
        public static void SetDragDropManager(DependencyObject d, DragDropManagerBase value) => d.SetValue(DragDropManagerProperty, value);
        public bool AllowDrag { get => (bool)GetValue(AllowDragProperty); set => SetValue(AllowDragProperty, value); }
        public bool AllowDrop { get => (bool)GetValue(AllowDropProperty); set => SetValue(AllowDropProperty, value); }
    }

    public class ListBoxDragDropManager : DragDropManagerBase
    {
        public event ListBoxDroppedEventHandler Dropped;
        protected override Freezable CreateInstanceCore() => new ListBoxDragDropManager();
    }
}

namespace DevExpress.Xpf.Grid.Printing
{
    /// <summary>Column and row wrappers the report generation reads a grid view through.</summary>
    public class ColumnWrapper : DevExpress.XtraExport.Helpers.IColumn
    {
        readonly GridColumn _column;
        internal ColumnWrapper(GridColumn column) { _column = column; }
        public string FieldName => _column.FieldName;
        public string HeaderCaption => _column.Header?.ToString() ?? _column.FieldName;
        public bool IsVisible => true;
    }
    public class RowBaseWrapper { }
}
