/*
 * Maps a SpeedAc entry for a car, session and lap between its SQLite row and the SpeedAc model.
 * SpeedAcType is stored as an int and cast back to SpeedType on read. The duplicate query and its
 * parameters both depend on whether ExternalId is blank. PreserveUserUpdates carries the received
 * time over from another instance of the row.
 */
using LorroRix.IDatabase;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;
using SQLite;

namespace LorroRix.DatabaseSqlite.Model;

[Table(nameof(SpeedAc))]
public class SpeedAcDB : EntityDbBase<SpeedAcDB>, IEntity, IEntityDbExist, IEntityDbConvertible<SpeedAc, SpeedAcDB>
{
    [PrimaryKey, AutoIncrement]
    public long Id { get; set; }
    public long CarId { get; set; }
    [Indexed]
    public long SessionId { get; set; }
    public int LapNumber { get; set; }
    public int SpeedAcType { get; set; }
    public float SpeedAcInfo { get; set; }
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
            // Unboxing cast: the key must be a boxed long. Null is ignored.
            Id = (long)value;
        }
    }

    [Ignore]
    public bool IsNewEntity => Id <= 0;
    /// <summary>
    /// Matches by Id; by ExternalId within the session, when ExternalId is set; or by session, car,
    /// lap and SpeedAcType together.
    /// </summary>
    [Ignore]
    public string SqlExist => $"select * from {nameof(SpeedAc)} where {nameof(Id)} = ? {(!string.IsNullOrWhiteSpace(ExternalId) ? $"or ({nameof(ExternalId)} = ? and {nameof(SessionId)} = ?)" : string.Empty)} or ({nameof(SessionId)} = ? and {nameof(CarId)} = ? and {nameof(LapNumber)} = ? and {nameof(SpeedAcType)} = ?)";
    /// <summary>
    /// There are seven values when ExternalId is set and five when it is blank. SessionId appears
    /// twice in the first case because two clauses use it. For example, ExternalId "A7" with
    /// SessionId 3 gives Id, "A7", 3, 3, CarId, LapNumber and SpeedAcType.
    /// </summary>
    [Ignore]
    public object[] SqlExistParams => !string.IsNullOrWhiteSpace(ExternalId) ? [Id, ExternalId, SessionId, SessionId, CarId, LapNumber, SpeedAcType] : [Id, SessionId, CarId, LapNumber, SpeedAcType];

    [Ignore]
    public string MemoryCacheKey => Id.ToString();

    public static implicit operator SpeedAc?(SpeedAcDB? sp)
    {
        if (sp == null)
            return null;

        // SpeedAcType is cast from int to SpeedType without a range check.
        return new SpeedAc
        {
            Id = sp.Id,
            CarId = sp.CarId,
            SessionId = sp.SessionId,
            LapNumber = sp.LapNumber,
            PassingTime = sp.PassingTime,
            RaceTime = sp.RaceTime,
            SpeedAcInfo = sp.SpeedAcInfo,
            SpeedAcType = (SpeedType)sp.SpeedAcType,
            ExternalId = sp.ExternalId,
            ReceivedTime = sp.ReceivedTime,
        };
    }

    public static implicit operator SpeedAcDB?(SpeedAc? sp)
    {
        if (sp == null)
            return null;

        // SpeedAcType is stored as its int value; every other field is copied unchanged.
        return new SpeedAcDB
        {
            Id = sp.Id,
            CarId = sp.CarId,
            SessionId = sp.SessionId,
            LapNumber = sp.LapNumber,
            PassingTime = sp.PassingTime,
            RaceTime = sp.RaceTime,
            SpeedAcInfo = sp.SpeedAcInfo,
            SpeedAcType = (int)sp.SpeedAcType,
            ExternalId = sp.ExternalId,
            ReceivedTime = sp.ReceivedTime,
        };
    }

    public SpeedAc ConvertToModel() => this;
    public SpeedAcDB ConvertToDb(SpeedAc obj) => obj;

    /// <summary>
    /// Only ReceivedTime is taken from entityDb. All other values of this instance stay as they
    /// are, and a null entityDb changes nothing.
    /// </summary>
    public override void PreserveUserUpdates(SpeedAcDB entityDb)
    {
        if (entityDb == null)
            return;

        ReceivedTime = entityDb.ReceivedTime;
    }
}
