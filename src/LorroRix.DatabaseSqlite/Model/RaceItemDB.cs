/*
 * Maps a race item between its SQLite row and the RaceItem model, storing ItemType as its int
 * value and casting it back on read. The duplicate query and its parameter list are built from the
 * same ExternalId test, so the two always line up. PreserveUserUpdates copies the received time,
 * and in some cases the stopped time, from another instance of the row into this one.
 */
using LorroRix.IDatabase;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;
using SQLite;

namespace LorroRix.DatabaseSqlite.Model;

[Table(nameof(RaceItem))]
public class RaceItemDB : EntityDbBase<RaceItemDB>, IEntity, IEntityDbExist, IEntityDbConvertible<RaceItem, RaceItemDB>
{
    [PrimaryKey, AutoIncrement]
    public long Id { get; set; }
    [Indexed]
    public long SessionId { get; set; }
    public string? Name { get; set; }
    public int ItemType { get; set; }
    public double RaceTime { get; set; }
    public long PassingTime { get; set; }
    public string? SectorId { get; set; }
    public double TotalStoppedTime { get; set; }
    [Indexed]
    public string? ExternalId { get; set; }
    public long ReceivedTime { get; set; }
    public double? ValueDouble { get; set; }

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
    /// There are three ways to match: by Id; by ExternalId within the session, when ExternalId is
    /// not blank; and by SessionId, ItemType and PassingTime together. A blank ExternalId drops the
    /// middle clause entirely.
    /// </summary>
    [Ignore]
    public string SqlExist => $"select * from {nameof(RaceItem)} where {nameof(Id)} = ? {(!string.IsNullOrWhiteSpace(ExternalId) ? $"or ({nameof(ExternalId)} = ? and {nameof(SessionId)} = ?)" : string.Empty)} or ({nameof(SessionId)} = ? and {nameof(ItemType)} = ? and {nameof(PassingTime)} = ?)";
    /// <summary>
    /// The parameter lists follow the two query shapes. With ExternalId "X1" the six values are Id,
    /// "X1", SessionId, SessionId, ItemType and PassingTime. With a blank ExternalId only the four
    /// values for Id and the last clause remain.
    /// </summary>
    [Ignore]
    public object[] SqlExistParams => !string.IsNullOrWhiteSpace(ExternalId) ? [Id, ExternalId, SessionId, SessionId, ItemType, PassingTime] : [Id, SessionId, ItemType, PassingTime];

    [Ignore]
    public string MemoryCacheKey => Id.ToString();

    public static implicit operator RaceItem?(RaceItemDB? ri)
    {
        if (ri == null)
            return null;

        // ItemType is cast back from int without a range check, so an unknown stored number
        // becomes an unnamed enum value.
        return new RaceItem
        {
            Id = ri.Id,
            PassingTime = ri.PassingTime,
            ItemType = (ItemType)ri.ItemType,
            Name = ri.Name,
            SectorId = ri.SectorId,
            SessionId = ri.SessionId,
            RaceTime = ri.RaceTime,
            TotalStoppedTime = ri.TotalStoppedTime,
            ExternalId = ri.ExternalId,
            ReceivedTime = ri.ReceivedTime,
            ValueDouble = ri.ValueDouble,
        };
    }

    public static implicit operator RaceItemDB?(RaceItem? ri)
    {
        if (ri == null)
            return null;

        return new RaceItemDB
        {
            Id = ri.Id,
            PassingTime = ri.PassingTime,
            ItemType = (int)ri.ItemType,
            Name = ri.Name,
            SectorId = ri.SectorId,
            SessionId = ri.SessionId,
            RaceTime = ri.RaceTime,
            TotalStoppedTime = ri.TotalStoppedTime,
            ExternalId = ri.ExternalId,
            ReceivedTime = ri.ReceivedTime,
            ValueDouble = ri.ValueDouble,
        };
    }

    /// <summary>
    /// ReceivedTime is always taken from entityDb. TotalStoppedTime is taken from entityDb only
    /// when that value is positive and this instance has none. For example, entityDb 12.5 with this
    /// at 0 gives 12.5, while this at 3.0 stays 3.0.
    /// </summary>
    public override void PreserveUserUpdates(RaceItemDB entityDb)
    {
        // A null entityDb leaves this instance unchanged.
        if (entityDb == null)
            return;

        ReceivedTime = entityDb.ReceivedTime;
        if (entityDb.TotalStoppedTime > 0 && TotalStoppedTime <= 0)
            TotalStoppedTime = entityDb.TotalStoppedTime;
    }

    public RaceItem ConvertToModel() => this;
    public RaceItemDB ConvertToDb(RaceItem obj) => obj;
}
