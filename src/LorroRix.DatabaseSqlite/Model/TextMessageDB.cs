/*
 * Maps text messages between the TextMessage SQLite table and the TextMessage domain object.
 * Public properties become columns, while the [Ignore] members supply the key, new-entity test,
 * existence query and cache key. The two implicit operators copy every field, and ConvertToModel
 * and ConvertToDb simply apply them.
 */
using System;
using LorroRix.IDatabase;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using SQLite;

namespace LorroRix.DatabaseSqlite.Model;

[Table("TextMessage")]
public class TextMessageDB
    : EntityDbBase<TextMessageDB>,
        IEntity,
        IEntityDbExist,
        IEntityDbConvertible<TextMessage, TextMessageDB>
{
    [PrimaryKey, AutoIncrement]
    public long Id { get; set; }

    /// <summary>
    /// Indexed because SqlExist filters on it together with CarId and StartTime.
    /// </summary>
    [Indexed]
    public long SessionId { get; set; }

    [Indexed]
    public long CarId { get; set; }

    public string Text { get; set; }

    public DateTime StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public long RecordId { get; set; }

    public string From { get; set; }

    public bool IsUrgent { get; set; }

    public bool IsFollow { get; set; }

    public string Tags { get; set; }

    [Ignore]
    public object Key
    {
        get { return Id; }
        // Null leaves Id unchanged; any other value is unboxed to long, so a boxed int such as 5
        // throws InvalidCastException.
        set
        {
            if (value is null)
                return;

            Id = (long)value;
        }
    }

    /// <summary>
    /// Id 0, the default before an auto-increment key is assigned on insert, marks an unsaved
    /// message.
    /// </summary>
    [Ignore]
    public bool IsNewEntity => Id <= 0;

    /// <summary>
    /// Matches by key or by same session, car and start time, so an unsaved message with Id 0 still
    /// finds a stored row with that combination.
    /// </summary>
    [Ignore]
    public string SqlExist =>
        "select * from TextMessage where Id = ? or (SessionId = ? and CarId = ? and StartTime = ?)";

    /// <summary>
    /// Order must follow the placeholders in SqlExist: Id, SessionId, CarId, StartTime.
    /// </summary>
    [Ignore]
    public object[] SqlExistParams => [Id, SessionId, CarId, StartTime];

    /// <summary>
    /// Id 42 gives "42"; every unsaved message gives "0".
    /// </summary>
    [Ignore]
    public string MemoryCacheKey => Id.ToString();

    /// <summary>
    /// A null row converts to null; other fields are copied one to one.
    /// </summary>
    public static implicit operator TextMessage(TextMessageDB textMessage)
    {
        if (textMessage == null)
            return null;

        return new TextMessage()
        {
            Id = textMessage.Id,
            SessionId = textMessage.SessionId,
            CarId = textMessage.CarId,
            Text = textMessage.Text,
            StartTime = textMessage.StartTime,
            EndTime = textMessage.EndTime,
            RecordId = textMessage.RecordId,
            From = textMessage.From,
            IsUrgent = textMessage.IsUrgent,
            IsFollow = textMessage.IsFollow,
            Tags = textMessage.Tags,
        };
    }

    public static implicit operator TextMessageDB(TextMessage textMessage)
    {
        if (textMessage is null)
            return null;

        return new TextMessageDB()
        {
            Id = textMessage.Id,
            SessionId = textMessage.SessionId,
            CarId = textMessage.CarId,
            Text = textMessage.Text,
            StartTime = textMessage.StartTime,
            EndTime = textMessage.EndTime,
            RecordId = textMessage.RecordId,
            From = textMessage.From,
            IsUrgent = textMessage.IsUrgent,
            IsFollow = textMessage.IsFollow,
            Tags = textMessage.Tags,
        };
    }

    /// <summary>
    /// Both conversions rely on the implicit operators, so a new field must be added to both
    /// operators.
    /// </summary>
    public TextMessage ConvertToModel()
    {
        return this;
    }

    public TextMessageDB ConvertToDb(TextMessage obj)
    {
        return obj;
    }
}
