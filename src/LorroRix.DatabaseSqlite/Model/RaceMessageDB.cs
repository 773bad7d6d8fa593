/*
 * Maps a race message between its SQLite row and the RaceMessage model, copying each field
 * unchanged in both implicit operators. The duplicate check matches by Id, by ExternalId within
 * the session when one is set, or by session, message text and passing time.
 */
using LorroRix.IDatabase;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using SQLite;

namespace LorroRix.DatabaseSqlite.Model;

[Table(nameof(RaceMessage))]
public class RaceMessageDB : EntityDbBase<RaceMessageDB>, IEntity, IEntityDbExist, IEntityDbConvertible<RaceMessage, RaceMessageDB>
{
    [PrimaryKey, AutoIncrement]
    public long Id { get; set; }
    [Indexed]
    public long SessionId { get; set; }
    public string? Message { get; set; }
    public long PassingTime { get; set; }
    public double RaceTime { get; set; }
    [Indexed]
    public string? ExternalId { get; set; }
    public long ReceivedTime { get; set; }

    [Ignore]
    public object Key
    {
        get => Id;
        set
        {
            if (value == null)
                return;
            // Null is ignored; otherwise the value must be a boxed long.
            Id = (long)value;
        }
    }

    [Ignore]
    public bool IsNewEntity => Id <= 0;
    /// <summary>
    /// With a blank ExternalId the middle clause is left out, so the query then has four
    /// placeholders instead of six.
    /// </summary>
    [Ignore]
    public string SqlExist => $"select * from {nameof(RaceMessage)} where {nameof(Id)} = ? {(!string.IsNullOrWhiteSpace(ExternalId) ? $"or ({nameof(ExternalId)} = ? and {nameof(SessionId)} = ?)" : string.Empty)} or ({nameof(SessionId)} = ? and {nameof(Message)} = ? and {nameof(PassingTime)} = ?)";
    /// <summary>
    /// The Message! only silences the nullable warning. A null Message is passed as null, and SQL
    /// equality with null never holds, so such a row can match only by Id or ExternalId.
    /// </summary>
    [Ignore]
    public object[] SqlExistParams => !string.IsNullOrWhiteSpace(ExternalId) ? [Id, ExternalId, SessionId, SessionId, Message!, PassingTime] : [Id, SessionId, Message!, PassingTime];

    [Ignore]
    public string MemoryCacheKey => Id.ToString();

    public static implicit operator RaceMessage?(RaceMessageDB? rm)
    {
        if (rm == null)
            return null;

        return new RaceMessage
        {
            Id = rm.Id,
            Message = rm.Message,
            PassingTime = rm.PassingTime,
            SessionId = rm.SessionId,
            RaceTime = rm.RaceTime,
            ExternalId = rm.ExternalId,
            ReceivedTime = rm.ReceivedTime,
        };
    }

    public static implicit operator RaceMessageDB?(RaceMessage? rm)
    {
        if (rm == null)
            return null;

        return new RaceMessageDB
        {
            Id = rm.Id,
            Message = rm.Message,
            PassingTime = rm.PassingTime,
            SessionId = rm.SessionId,
            RaceTime = rm.RaceTime,
            ExternalId = rm.ExternalId,
            ReceivedTime = rm.ReceivedTime,
        };
    }

    public RaceMessage ConvertToModel() => this;
    public RaceMessageDB ConvertToDb(RaceMessage obj) => obj;
}
