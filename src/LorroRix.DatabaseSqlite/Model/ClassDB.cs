/*
 * Maps a row of the SQLite Class table to and from the Class model with two implicit operators,
 * which ConvertToModel and ConvertToDb just call. The numeric lap, stint, pit stop and driving
 * time settings are copied unchanged in both directions. Ghosts are kept as one JSON string
 * column. Ignore-marked members supply the key, the new-row test, a lookup by id or by name within
 * an event, and an Id-based cache key.
 */
using LorroRix.IDatabase;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using SQLite;

namespace LorroRix.DatabaseSqlite.Model;

[Table(Table.Class)]
public class ClassDB : EntityDbBase<ClassDB>, IEntity, IEntityDbExist, IEntityDbConvertible<Class, ClassDB>
{
    #region Properties
    /// <summary>
    /// SQLite assigns Id on insert, so an unsaved class still has 0 and counts as new.
    /// </summary>
    [PrimaryKey, AutoIncrement]
    public long Id { get; set; }
    [Indexed]
    public long EventId { get; set; }
    public string Name { get; set; } = null!;
    public string ShortName { get; set; } = null!;
    public double? LapTimeRef { get; set; }
    public int LapStint { get; set; }
    public int StintDuration { get; set; }
    public double PitStopTime { get; set; }
    public double LastPitStopTime { get; set; }
    public bool EndRaceMode { get; set; }
    public string ClassColor { get; set; } = null!;
    public double DrivingTimeWindowSize { get; set; }
    public double DrivingTimeMaxTimeInWindow { get; set; }
    public double DrivingTimeMaxTimeInRace { get; set; }
    public double DrivingTimeMinTimeInRace { get; set; }
    public string Ghosts { get; set; } = null!;

    [Ignore]
    public new object Key
    {
        get => Id;
        // Null is ignored; a non-null value must be a boxed long or the unboxing cast throws.
        set
        {
            if (value == null)
                return;
            Id = (long)value;
        }
    }

    [Ignore]
    public bool IsNewEntity => Id <= 0;

    [Ignore]
    public string SqlExist { get => $"select * from {Table.Class} where Id = ? or (EventId = ? and Name = ?)"; }

    [Ignore]
    public object[] SqlExistParams { get => new object[] { Id, EventId, Name }; }

    [Ignore]
    public string MemoryCacheKey => Id.ToString();
    #endregion

    #region Conversion Model
    public static implicit operator Class(ClassDB aClass)
    {
        if (ReferenceEquals(aClass, null))
            return null;
        // LapTimeRef stays nullable on both sides, so no zero-for-null substitution happens here.
        // A null ghost deserialization becomes an empty collection rather than null.
        return new Class
        {
            Id = aClass.Id,
            EventId = aClass.EventId,
            Name = aClass.Name,
            ShortName = aClass.ShortName,
            LapStint = aClass.LapStint,
            PitStopTime = aClass.PitStopTime,
            LastPitStopTime = aClass.LastPitStopTime,
            LapTimeRef = aClass.LapTimeRef,
            EndRaceMode = aClass.EndRaceMode,
            StintDuration = aClass.StintDuration,
            ClassColor = aClass.ClassColor,
            DrivingTimeMaxTimeInRace = aClass.DrivingTimeMaxTimeInRace,
            DrivingTimeMaxTimeInWindow = aClass.DrivingTimeMaxTimeInWindow,
            DrivingTimeMinTimeInRace = aClass.DrivingTimeMinTimeInRace,
            DrivingTimeWindowSize = aClass.DrivingTimeWindowSize,
            Ghosts = new(Ghost.DeSerializeGhostsToJSON(aClass.Ghosts) ?? [])
        };
    }

    public static implicit operator ClassDB(Class aClass)
    {
        if (ReferenceEquals(aClass, null))
            return null;
        // Ghosts are flattened back into one JSON string; every other field is a straight copy.
        return new ClassDB
        {
            Id = aClass.Id,
            EventId = aClass.EventId,
            Name = aClass.Name,
            ShortName = aClass.ShortName,
            LapStint = aClass.LapStint,
            PitStopTime = aClass.PitStopTime,
            LastPitStopTime = aClass.LastPitStopTime,
            LapTimeRef = aClass.LapTimeRef,
            EndRaceMode = aClass.EndRaceMode,
            StintDuration = aClass.StintDuration,
            ClassColor = aClass.ClassColor,
            DrivingTimeMaxTimeInRace = aClass.DrivingTimeMaxTimeInRace,
            DrivingTimeMaxTimeInWindow = aClass.DrivingTimeMaxTimeInWindow,
            DrivingTimeMinTimeInRace = aClass.DrivingTimeMinTimeInRace,
            DrivingTimeWindowSize = aClass.DrivingTimeWindowSize,
            Ghosts = Ghost.SerializeGhostsToJSON(aClass.Ghosts)
        };
    }

    /// <summary>
    /// Both delegate to the implicit operators, so ConvertToDb(null) returns null.
    /// </summary>
    public Class ConvertToModel() => this;

    public ClassDB ConvertToDb(Class obj) => obj;
    #endregion
}
