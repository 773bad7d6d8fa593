/*
 * Maps a media stream recording between its SQLite row and the MediaRecordInfo model. Both
 * implicit operators copy every field one to one, and ConvertToModel and ConvertToDb reuse them.
 * SessionId is an indexed column, and the duplicate check pairs StreamId with SequenceId. The
 * properties marked Ignore are not columns: they expose the key, the new-entity test, the
 * existence query and the cache key to the shared entity code.
 */
using LorroRix.IDatabase;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;
using SQLite;

namespace LorroRix.DatabaseSqlite.Model;

/// <summary>
/// The table name is taken from the model type, which matches the table named in SqlExist.
/// </summary>
[Table(nameof(MediaRecordInfo))]
public class MediaRecordInfoDB : EntityDbBase<MediaRecordInfoDB>, IEntity, IEntityDbExist, IEntityDbConvertible<MediaRecordInfo, MediaRecordInfoDB>
{
    [PrimaryKey, AutoIncrement]
    public long Id { get; set; }
    public long CarId { get; set; }
    [Indexed]
    public long SessionId { get; set; }
    public Guid StreamId { get; set; }
    public string? StreamName { get; set; }
    public string? StreamUri { get; set; }
    public int RaceStartTime { get; set; }
    public MediaStreamType StreamType { get; set; }
    public Guid SequenceId { get; set; }
    public DateTime StartTime { get; set; }
    public DateTime? EndTime { get; set; }
    public string? FilesPath { get; set; }

    [Ignore]
    public object Key
    {
        get => Id;
        set
        {
            // Null leaves the Id unchanged. Any other value must be a boxed long, or the unboxing
            // cast throws.
            if (value == null)
                return;
            Id = (long)value;
        }
    }

    [Ignore]
    public bool IsNewEntity => Id <= 0;
    [Ignore]
    public string SqlExist => $"select * from {nameof(MediaRecordInfo)} where {nameof(Id)} = ? or ({nameof(StreamId)} = ? and {nameof(SequenceId)} = ?)";
    [Ignore]
    public object[] SqlExistParams => [Id, StreamId, SequenceId];

    [Ignore]
    public string MemoryCacheKey => Id.ToString();

    public static implicit operator MediaRecordInfo?(MediaRecordInfoDB? mediaRecordInfo)
    {
        if (mediaRecordInfo == null)
            return null;

        // Every field is copied as it is. StreamType, the DateTime values and the nullable EndTime
        // need no conversion here.
        return new MediaRecordInfo
        {
            Id = mediaRecordInfo.Id,
            CarId = mediaRecordInfo.CarId,
            SessionId = mediaRecordInfo.SessionId,
            StreamId = mediaRecordInfo.StreamId,
            StreamName = mediaRecordInfo.StreamName,
            StreamUri = mediaRecordInfo.StreamUri,
            RaceStartTime = mediaRecordInfo.RaceStartTime,
            StreamType = mediaRecordInfo.StreamType,
            SequenceId = mediaRecordInfo.SequenceId,
            StartTime = mediaRecordInfo.StartTime,
            EndTime = mediaRecordInfo.EndTime,
            FilesPath = mediaRecordInfo.FilesPath,
        };
    }

    public static implicit operator MediaRecordInfoDB?(MediaRecordInfo? mediaRecordInfo)
    {
        if (mediaRecordInfo == null)
            return null;

        return new MediaRecordInfoDB
        {
            Id = mediaRecordInfo.Id,
            CarId = mediaRecordInfo.CarId,
            SessionId = mediaRecordInfo.SessionId,
            StreamId = mediaRecordInfo.StreamId,
            StreamName = mediaRecordInfo.StreamName,
            StreamUri = mediaRecordInfo.StreamUri,
            RaceStartTime = mediaRecordInfo.RaceStartTime,
            StreamType = mediaRecordInfo.StreamType,
            SequenceId = mediaRecordInfo.SequenceId,
            StartTime = mediaRecordInfo.StartTime,
            EndTime = mediaRecordInfo.EndTime,
            FilesPath = mediaRecordInfo.FilesPath,
        };
    }

    public MediaRecordInfo ConvertToModel() => this;
    public MediaRecordInfoDB ConvertToDb(MediaRecordInfo obj) => obj;
}
