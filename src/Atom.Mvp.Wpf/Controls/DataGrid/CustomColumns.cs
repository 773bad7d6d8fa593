using System.Collections.Generic;

namespace Atom.Mvp.Wpf.Controls.DataGrid
{
    /// <summary>
    /// Type of the values of a custom grid column.
    /// </summary>
    public enum CustomColumnDataType
    {
        String,
        Int,
        Decimal,
    }

    /// <summary>
    /// A column added to a grid at run time; its values refer to it by ColumnId.
    /// </summary>
    public interface ICustomColumn
    {
        long ColumnId { get; set; }

        string ColumnName { get; set; }

        CustomColumnDataType ColumnDataType { get; set; }

        string DisplayFormat { get; set; }
    }

    /// <summary>
    /// One value of a custom column for a row.
    /// </summary>
    public interface ICustomValue
    {
        long Id { get; set; }

        long ParentColumnId { get; set; }

        object Value { get; set; }
    }

    /// <summary>
    /// What adding a custom value did to a row.
    /// </summary>
    public enum CustomValuesChangeType
    {
        None,
        Added,
        Modified,
    }

    /// <summary>
    /// A grid row that holds the values of the custom columns, keyed by column id.
    /// </summary>
    public interface IViewModelWithCustomValues
    {
        SortedList<long, ICustomValue> CustomValues { get; }

        CustomValuesChangeType AddCustomValue(ICustomValue value);

        void RemoveCustomValue(ICustomValue value);
    }

    /// <summary>
    /// A grid view whose custom columns the presenter adds and removes.
    /// </summary>
    public interface IViewWithCustomColumns : IViewDataUpdateWpf
    {
        bool SetCustomColumns(SortedList<long, ICustomColumn> columns);

        void RemoveCustomColumns(IEnumerable<ICustomColumn> columns, bool clearDataSource);

        void ClearCustomColumns(bool clearDataSource, bool sendNotification);
    }
}
