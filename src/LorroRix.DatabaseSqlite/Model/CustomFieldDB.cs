using LorroRix.IDatabase;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;
using SQLite;

namespace LorroRix.DatabaseSqlite.Model;

/// <summary>
/// Custom field defined per event; matched by its Id or by the pair of event and name.
/// </summary>
[Table(Table.CustomField)]
public class CustomFieldDB : EntityDbBase<CustomFieldDB>, IEntity, IEntityDbExist, IEntityDbConvertible<CustomField, CustomFieldDB>
{
    #region Properties
    [PrimaryKey, AutoIncrement]
    public long Id { get; set; }

    [Indexed]
    public long EventId { get; set; }

    /// <summary>
    /// Nom court du champ personnalisé.
    /// </summary>
    public string Name { get; set; } = null!;

    /// <summary>
    /// Description longue du champ personnalisé.
    /// </summary>
    public string Description { get; set; } = null!;

    /// <summary>
    /// Type de valeur (String, Number, Timespan)
    /// </summary>
    public CustomFieldValueType ValueType { get; set; }

    /// <summary>
    /// Champ rataché à une voiture ou à une session.
    /// </summary>
    public CustomFieldParentType ParentType { get; set; }

    /// <summary>
    /// Valeur par défaut si ValueType = String
    /// </summary>
    public string DefaultStringValue { get; set; } = null!;

    /// <summary>
    /// Valeur par défaut si ValueType = Number
    /// </summary>
    public double? DefaultNumberValue { get; set; }

    /// <summary>
    /// Valeur par défaut si ValueType = Timespan
    /// </summary>
    public double? DefaultTimespanValue { get; set; }

    /// <summary>
    /// Format de la valeur.
    /// </summary>
    public string DisplayFormat { get; set; } = null!;

    /// <summary>
    /// Valeurs possibles du champ
    /// </summary>
    public string EnumValues { get; set; } = null!;

    #endregion

    #region Initializers

    #endregion

    #region IEntity

    /// <summary>
    /// Null leaves the Id unchanged; a non-null value must be a boxed long.
    /// </summary>
    [Ignore]
    public new object Key
    {
        get => Id;
        set
        {
            if (value == null)
                return;
            Id = (long)value;
        }
    }
    #endregion

    #region ICacheable

    /// <summary>
    /// Ids come from AutoIncrement, so zero or below marks an unsaved row.
    /// </summary>
    [Ignore]
    public bool IsNewEntity => Id <= 0;

    /// <summary>
    /// Lets a new field whose name already exists in the event resolve to the stored row.
    /// </summary>
    [Ignore]
    public string SqlExist => $"select * from {Table.CustomField} where Id = ? or (eventId = ? and name = ?)";

    /// <summary>
    /// Order follows the placeholders in SqlExist: Id, EventId, Name.
    /// </summary>
    [Ignore]
    public object[] SqlExistParams { get => [Id, EventId, Name]; }

    [Ignore]
    public string MemoryCacheKey => Id.ToString();

    #endregion

    #region Conversion

    /// <summary>
    /// Copies each column across unchanged; the enum values stay as JSON text for the model to
    /// parse.
    /// </summary>
    public static implicit operator CustomField(CustomFieldDB ev)
    {
        if (ev == null)
            return null;
        return new CustomField()
        {
            Id = ev.Id,
            EventId = ev.EventId,
            Description = ev.Description,
            Name = ev.Name,
            ParentType = ev.ParentType,
            ValueType = ev.ValueType,
            DefaultNumberValue = ev.DefaultNumberValue,
            DefaultStringValue = ev.DefaultStringValue,
            DefaultTimespanValue = ev.DefaultTimespanValue,
            DisplayFormat = ev.DisplayFormat,
            JsonEnumValues = ev.EnumValues //may be null or empty
        };
    }

    public static implicit operator CustomFieldDB(CustomField ev)
    {
        if (ev == null)
            return null;
        return new CustomFieldDB()
        {
            Id = ev.Id,
            EventId = ev.EventId,
            Description = ev.Description,
            Name = ev.Name,
            ParentType = ev.ParentType,
            ValueType = ev.ValueType,
            DefaultNumberValue = ev.DefaultNumberValue,
            DefaultStringValue = ev.DefaultStringValue,
            DefaultTimespanValue = ev.DefaultTimespanValue,
            DisplayFormat = ev.DisplayFormat,
            EnumValues = ev.JsonEnumValues
        };
    }

    public CustomField ConvertToModel() => this;

    public CustomFieldDB ConvertToDb(CustomField obj) => obj;

    #endregion
}
