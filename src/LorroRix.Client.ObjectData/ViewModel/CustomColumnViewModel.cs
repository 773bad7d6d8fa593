using Atom.Mvp.Wpf.Controls.DataGrid;

namespace LorroRix.Client.ObjectData.ViewModel;

/// <summary>
/// Describes one custom data column, whose ColumnId is the key that values refer to through
/// ParentColumnId.
/// </summary>
public class CustomColumnViewModel : ICustomColumn
{
    /// <summary>
    /// The custom field definition id.
    /// </summary>
    public long ColumnId { get; set; }
 
    /// <summary>
    /// The name of the field.
    /// </summary>
    public string? ColumnName { get; set; }

    /// <summary>
    /// The data type of the field.
    /// </summary>
    public CustomColumnDataType ColumnDataType { get; set; }

    /// <summary>
    /// The display format of the field.
    /// </summary>
    public string? DisplayFormat { get; set; }
}
