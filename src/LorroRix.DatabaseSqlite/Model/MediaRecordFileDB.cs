/*
 * Maps a media record file between its SQLite row and the MediaRecordFile model through two
 * implicit operators, which ConvertToModel and ConvertToDb reuse. The row keeps the raw audio
 * levels as negated bytes and the audio level list as a JSON string, and reading reverses both
 * steps. The properties marked Ignore are not table columns. They give the shared entity code the
 * key, the new-entity test, the duplicate query and the cache key.
 */
using Atom.Core;
using Atom.Media;
using LorroRix.IDatabase;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using SQLite;

namespace LorroRix.DatabaseSqlite.Model;

/// <summary>
/// The table name comes from the model type, and SqlExist uses the same nameof, so both always name
/// the same table.
/// </summary>
[Table(nameof(MediaRecordFile))]
public class MediaRecordFileDB : EntityDbBase<MediaRecordFileDB>, IEntity, IEntityDbExist, IEntityDbConvertible<MediaRecordFile, MediaRecordFileDB>
{
    [PrimaryKey, AutoIncrement]
    public long Id { get; set; }
    [Indexed]
    public long RecordId { get; set; }
    public string? FileName { get; set; }

    public double StartTime { get; set; }
    public double Duration { get; set; }
    public byte[]? RawAudioLevels { get; set; }
    public string? AudioLevels { get; set; }

    [Ignore]
    public object Key
    {
        get => Id;
        set
        {
            // A null key is ignored. Any other value must be a boxed long, because the cast
            // unboxes and does not convert.
            if (value == null)
                return;
            Id = (long)value;
        }
    }

    [Ignore]
    public bool IsNewEntity => Id <= 0;
    [Ignore]
    public string SqlExist => $"select * from {nameof(MediaRecordFile)} where {nameof(Id)} = ? or ({nameof(RecordId)} = ? and {nameof(FileName)} = ?)";
    [Ignore]
    public object[] SqlExistParams => [Id, RecordId, FileName];

    [Ignore]
    public string MemoryCacheKey => Id.ToString();

    public static implicit operator MediaRecordFile?(MediaRecordFileDB? mediaRecordFile)
    {
        if (mediaRecordFile == null)
            return null;

        // RawAudioLevels are negated on the way back, so a stored byte 40 becomes sbyte -40. The
        // JSON in AudioLevels is parsed into a list of AudioLevel.
        return new MediaRecordFile
        {
            Id = mediaRecordFile.Id,
            RecordId = mediaRecordFile.RecordId,
            FileName = mediaRecordFile.FileName,
            StartTime = mediaRecordFile.StartTime,
            Duration = mediaRecordFile.Duration,
            RawAudioLevels = mediaRecordFile.RawAudioLevels?.Select(x => (sbyte)-x).ToArray(),
            AudioLevels = Atom.Core.AtomConverter.JsonToObject<Atom.Core.ListCloneable<AudioLevel>>(mediaRecordFile.AudioLevels),
        };
    }

    public static implicit operator MediaRecordFileDB?(MediaRecordFile? mediaRecordFile)
    {
        if (mediaRecordFile == null)
            return null;

        // Levels are negated into bytes, so -40 is stored as 40. A null or empty AudioLevels list
        // is stored as null rather than as JSON.
        return new MediaRecordFileDB
        {
            Id = mediaRecordFile.Id,
            RecordId = mediaRecordFile.RecordId,
            FileName = mediaRecordFile.FileName,
            StartTime = mediaRecordFile.StartTime,
            Duration = mediaRecordFile.Duration,
            RawAudioLevels = mediaRecordFile.RawAudioLevels?.Select(x => (byte)-x).ToArray(),
            AudioLevels = mediaRecordFile.AudioLevels.IsNullOrEmpty() ? null : Atom.Core.AtomConverter.ObjectToJson(mediaRecordFile.AudioLevels),
        };
    }

    public MediaRecordFile ConvertToModel() => this;
    public MediaRecordFileDB ConvertToDb(MediaRecordFile obj) => obj;
}
