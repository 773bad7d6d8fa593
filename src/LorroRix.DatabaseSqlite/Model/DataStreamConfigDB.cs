/*
 * Holds one data stream configuration per session, keyed by SessionId instead of a generated id,
 * and copies it field for field to and from the DataStreamConfig model through two implicit
 * operators.
 */
using LorroRix.IDatabase;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using SQLite;

namespace LorroRix.DatabaseSqlite.Model;

[Table(Table.DataStreamConfig)]
public class DataStreamConfigDB : EntityDbBase<DataStreamConfigDB>, IEntity, IEntityDbExist
{
    #region Properties

    /// <summary>
    /// Without AutoIncrement the caller must set SessionId, and as the sole key it allows at most
    /// one row per session.
    /// </summary>
    [PrimaryKey]
    public long SessionId { get; set; }
    public string Config { get; set; } = null!;
    /// <summary>
    /// The stream type is kept as a raw int and copied unchanged in both directions.
    /// </summary>
    public int EDataStreamType { get; set; }
    #endregion

    #region IEntity
    [Ignore]
    public new object Key
    {
        get => SessionId;
        set
        {
            if (value == null)
                return;
            SessionId = (long)value;
        }
    }
    #endregion

    #region ICacheable
    [Ignore]
    public bool IsNewEntity => SessionId <= 0;

    [Ignore]
    public string SqlExist { get => $"select * from {Table.DataStreamConfig} where SessionId = ?"; }

    [Ignore]
    public object[] SqlExistParams { get => [SessionId ]; }

    [Ignore]
    public string MemoryCacheKey => SessionId.ToString();
    #endregion

    #region Conversion
    public static implicit operator DataStreamConfig(DataStreamConfigDB ev)
    {
        if (ev == null)
            return null;
        return new()
        {
            SessionId = ev.SessionId,
            Config=ev.Config,
            EDataStreamType = ev.EDataStreamType
        };
    }

    /// <summary>
    /// A null input gives null; otherwise all three fields are copied.
    /// </summary>
    public static implicit operator DataStreamConfigDB(DataStreamConfig ev)
    {
        if (ev == null)
            return null;
        return new()
        {
            SessionId = ev.SessionId,
            Config = ev.Config,
            EDataStreamType = ev.EDataStreamType
        };
    }
    #endregion
}
