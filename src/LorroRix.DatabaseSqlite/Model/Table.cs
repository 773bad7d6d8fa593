namespace LorroRix.DatabaseSqlite.Model;

/// <summary>
/// Table names shared by the row attributes and the lookup queries of the row types.
/// </summary>
public static class Table
{
    public const string Car = "Car";
    public const string Class = "Class";
    public const string CustomField = "CustomField";
    public const string CustomValue = "CustomValue";
    public const string CustomView = "CustomView";
    public const string DataStreamConfig = "DataStreamConfig";
}
