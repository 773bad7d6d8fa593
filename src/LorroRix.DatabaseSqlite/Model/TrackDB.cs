/*
 * Maps tracks between the Track SQLite table and the Track domain object, whose key is named
 * TrackId rather than Id. The two implicit operators copy most fields unchanged, but TrackSections
 * is kept in the table as JSON text and rebuilt into a collection when read. The [Ignore] members
 * give the key, new-entity test, existence query and cache key, and ConvertToModel and ConvertToDb
 * delegate to the operators.
 */
using LorroRix.IDatabase;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using SQLite;

namespace LorroRix.DatabaseSqlite.Model;

[Table("Track")]
public class TrackDB : EntityDbBase<TrackDB>, IEntity, IEntityDbExist, IEntityDbConvertible<Track, TrackDB>
{
    [PrimaryKey, AutoIncrement]
    public long Id { get; set; }

    public string TrackName { get; set; }

    public int TrackLength { get; set; }

    public bool IsDefault { get; set; }

    public double TrackLaptime { get; set; }

    /// <summary>
    /// Byte arrays are assigned by reference in both conversions, so the row and the model share
    /// the same array instance.
    /// </summary>
    public byte[] KmlFile { get; set; }

    public byte[] DisFile { get; set; }

    public double DisFileOffset { get; set; }

    /// <summary>
    /// JSON text written by Track.SerializeTrackSectionsToJSON and read back by
    /// Track.DeSerializeTrackSectionsToJSON.
    /// </summary>
    public string TrackSections { get; set; }

    public long? ParentId { get; set; }

    public double TrackWidth { get; set; }

    public double DriveThroughLostTime { get; set; }

    public int DistanceIn { get; set; }

    public int DistanceOut { get; set; }

    public double RatioIN { get; set; }

    public double RatioOUT { get; set; }

    public int PitlaneSpeed { get; set; }

    public string LoopsMapping { get; set; }

    public string ExtraSectionsMapping { get; set; }

    [Ignore]
    public object Key
    {
        get { return Id; }
        set
        {
            // Null leaves Id unchanged; other values are unboxed to long, so a boxed int throws
            // InvalidCastException.
            if (value is null)
                return;

            Id = (long)value;
        }
    }

    /// <summary>
    /// Id 0, the default before insert assigns an auto-increment key, marks an unsaved track.
    /// </summary>
    [Ignore]
    public bool IsNewEntity => Id <= 0;

    /// <summary>
    /// Existence depends on the primary key alone; name and other fields are not compared.
    /// </summary>
    [Ignore]
    public string SqlExist => "select * from Track where Id = ?";

    [Ignore]
    public object[] SqlExistParams => [Id];

    /// <summary>
    /// Id 7 gives "7"; every unsaved track gives "0".
    /// </summary>
    [Ignore]
    public string MemoryCacheKey => Id.ToString();

    /// <summary>
    /// A null row converts to null. When deserializing TrackSections yields null, an empty
    /// collection is built instead, so the resulting model's TrackSections is never null.
    /// </summary>
    public static implicit operator Track(TrackDB track)
    {
        if (track == null)
            return null;

        return new Track()
        {
            TrackId = track.Id,
            IsDefault = track.IsDefault,
            KmlFile = track.KmlFile,
            TrackLaptime = track.TrackLaptime,
            TrackLength = track.TrackLength,
            TrackName = track.TrackName,
            DisFile = track.DisFile,
            DisFileOffset = track.DisFileOffset,
            TrackSections = new(Track.DeSerializeTrackSectionsToJSON(track.TrackSections) ?? []),
            ParentId = track.ParentId,
            TrackWidth = track.TrackWidth,
            DistanceIn = track.DistanceIn,
            DistanceOut = track.DistanceOut,
            RatioIN = track.RatioIN,
            RatioOUT = track.RatioOUT,
            PitlaneSpeed = track.PitlaneSpeed,
            LoopsMapping = track.LoopsMapping,
            ExtraSectionsMapping = track.ExtraSectionsMapping,
        };
    }

    /// <summary>
    /// Track.TrackId becomes Id, and the sections collection is serialized back to JSON for
    /// storage.
    /// </summary>
    public static implicit operator TrackDB(Track track)
    {
        if (track is null)
            return null;

        return new TrackDB()
        {
            Id = track.TrackId,
            IsDefault = track.IsDefault,
            KmlFile = track.KmlFile,
            TrackLaptime = track.TrackLaptime,
            TrackLength = track.TrackLength,
            TrackName = track.TrackName,
            DisFile = track.DisFile,
            DisFileOffset = track.DisFileOffset,
            TrackSections = Track.SerializeTrackSectionsToJSON(track.TrackSections),
            ParentId = track.ParentId,
            TrackWidth = track.TrackWidth,
            DistanceIn = track.DistanceIn,
            DistanceOut = track.DistanceOut,
            RatioIN = track.RatioIN,
            RatioOUT = track.RatioOUT,
            PitlaneSpeed = track.PitlaneSpeed,
            LoopsMapping = track.LoopsMapping,
            ExtraSectionsMapping = track.ExtraSectionsMapping,
        };
    }

    /// <summary>
    /// Delegates to the implicit operators, so fields added to either class must be handled in both
    /// operators.
    /// </summary>
    public Track ConvertToModel()
    {
        return this;
    }

    public TrackDB ConvertToDb(Track obj)
    {
        return obj;
    }
}
