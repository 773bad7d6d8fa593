/*
 * Maps a session between its SQLite row and the Session model. SessionType and DurationType are
 * kept as ints and cast back to their enums on read. The car list is kept as a JSON string,
 * produced and parsed by static helpers on Session. Existence is checked by Id only, even though
 * EventId and ExternalId are indexed columns.
 */
using LorroRix.IDatabase;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;
using SQLite;

namespace LorroRix.DatabaseSqlite.Model;

[Table(nameof(Session))]
public class SessionDB : EntityDbBase<SessionDB>, IEntity, IEntityDbExist, IEntityDbConvertible<Session, SessionDB>
{
    [PrimaryKey, AutoIncrement]
    public long Id { get; set; }
    [Indexed]
    public long EventId { get; set; }
    public string? Name { get; set; }
    public DateTime DateSession { get; set; }
    public string? Description { get; set; }
    public int SessionType { get; set; }
    public int DurationType { get; set; }
    public int SessionDistance { get; set; }
    public int SessionDuration { get; set; }
    public double RefPointLatitudeLive { get; set; }
    public double RefPointLongitudeLive { get; set; }
    [Indexed]
    public string? ExternalId { get; set; }
    /// <summary>
    /// JSON text of the car list, written by Session.SessionCarListToJSON and read back by
    /// Session.DeserializeSessionCarList.
    /// </summary>
    public string? SessionCarList { get; set; }

    [Ignore]
    public object Key
    {
        get => Id;
        set
        {
            if (value == null)
                return;
            Id = (long)value;
        }
    }

    [Ignore]
    public bool IsNewEntity => Id <= 0;
    /// <summary>
    /// Only the Id is compared, so a new session with Id 0 is never matched to a stored one by
    /// ExternalId.
    /// </summary>
    [Ignore]
    public string SqlExist => $"select * from {nameof(Session)} where {nameof(Id)} = ?";
    [Ignore]
    public object[] SqlExistParams => [Id];

    [Ignore]
    public string MemoryCacheKey => Id.ToString();

    public static implicit operator Session?(SessionDB? ev)
    {
        if (ev == null)
            return null;

        // The enum casts from int do no range check, so an unknown stored number becomes an
        // unnamed enum value.
        var session = new Session
        {
            Id = ev.Id,
            DateSession = ev.DateSession,
            Description = ev.Description,
            DurationType = (DurationType)ev.DurationType,
            EventId = ev.EventId,
            Name = ev.Name,
            SessionDistance = ev.SessionDistance,
            SessionDuration = ev.SessionDuration,
            SessionType = (SessionType)ev.SessionType,
            RefPointLatitudeLive = ev.RefPointLatitudeLive,
            RefPointLongitudeLive = ev.RefPointLongitudeLive,
            ExternalId = ev.ExternalId,
        };
        // The car list is set after construction through SetSessionCarList, because the
        // initializer does not assign it.
        session.SetSessionCarList(Session.DeserializeSessionCarList(ev.SessionCarList));
        return session;
    }

    public static implicit operator SessionDB?(Session? ev)
    {
        if (ev == null)
            return null;

        // DurationType and SessionType are stored as their int values, and the car list is
        // serialized to JSON in the same step.
        return new SessionDB
        {
            Id = ev.Id,
            DateSession = ev.DateSession,
            Description = ev.Description,
            DurationType = (int)ev.DurationType,
            EventId = ev.EventId,
            Name = ev.Name,
            SessionDistance = ev.SessionDistance,
            SessionDuration = ev.SessionDuration,
            SessionType = (int)ev.SessionType,
            RefPointLatitudeLive = ev.RefPointLatitudeLive,
            RefPointLongitudeLive = ev.RefPointLongitudeLive,
            ExternalId = ev.ExternalId,
            SessionCarList = Session.SessionCarListToJSON(ev.SessionCarList),
        };
    }

    public Session ConvertToModel() => this;
    public SessionDB ConvertToDb(Session obj) => obj;
}
