/*
 * Maps a stream log entry between its SQLite row and the MediaRecordLog model. Both implicit
 * operators copy StreamId, RecordId and the Logs text unchanged, and ConvertToModel and
 * ConvertToDb only apply those operators. The existence check uses the Id alone, so a new entry
 * with Id 0 never matches a stored one.
 */
using LorroRix.IDatabase;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using SQLite;

namespace LorroRix.DatabaseSqlite.Model;

[Table(nameof(MediaRecordLog))]
public class MediaRecordLogDB : EntityDbBase<MediaRecordLogDB>, IEntity, IEntityDbExist, IEntityDbConvertible<MediaRecordLog, MediaRecordLogDB>
{
    [PrimaryKey, AutoIncrement]
    public long Id { get; set; }
    public Guid StreamId { get; set; }
    public long RecordId { get; set; }
    public string? Logs { get; set; }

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
    /// Only the Id is compared, so identical logs for the same stream and record are never treated
    /// as duplicates.
    /// </summary>
    [Ignore]
    public string SqlExist => $"select * from {nameof(MediaRecordLog)} where {nameof(Id)} = ?";
    [Ignore]
    public object[] SqlExistParams => [Id];

    [Ignore]
    public string MemoryCacheKey => Id.ToString();

    public static implicit operator MediaRecordLog?(MediaRecordLogDB? mediaRecordLog)
    {
        if (mediaRecordLog == null)
            return null;

        return new MediaRecordLog
        {
            Id = mediaRecordLog.Id,
            StreamId = mediaRecordLog.StreamId,
            RecordId = mediaRecordLog.RecordId,
            Logs = mediaRecordLog.Logs,
        };
    }

    /// <summary>
    /// A null model gives a null row; otherwise each field is copied as it is.
    /// </summary>
    public static implicit operator MediaRecordLogDB?(MediaRecordLog? mediaRecordLog)
    {
        if (mediaRecordLog == null)
            return null;

        return new MediaRecordLogDB
        {
            Id = mediaRecordLog.Id,
            StreamId = mediaRecordLog.StreamId,
            RecordId = mediaRecordLog.RecordId,
            Logs = mediaRecordLog.Logs,
        };
    }

    public MediaRecordLog ConvertToModel() => this;
    public MediaRecordLogDB ConvertToDb(MediaRecordLog obj) => obj;
}
