/*
 * Maps a row of the SQLite Car table to and from the Car model through two implicit operators,
 * which ConvertToModel and ConvertToDb simply invoke. Members marked Ignore get no column. They
 * supply the entity key, the new-row test, an existence query by id or by event and car number,
 * and a cache key built from Id. Ghost data lives in one JSON string column and is rebuilt into a
 * collection on read.
 */
using LorroRix.IDatabase;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;
using SQLite;

namespace LorroRix.DatabaseSqlite.Model;

[Table(Table.Car)]
public class CarDB : EntityDbBase<CarDB>, IEntity, IEntityDbExist, IEntityDbConvertible<Car, CarDB>
{
    #region Properties

    /// <summary>
    /// AutoIncrement lets SQLite assign Id on insert, so an unsaved car keeps 0 and IsNewEntity
    /// reports it as new.
    /// </summary>
    [PrimaryKey, AutoIncrement]
    public long Id { get; set; }

    [Indexed]
    public long EventId { get; set; }
    public string CarNumber { get; set; } = null!;
    public string TeamName { get; set; } = null!;
    public string Category { get; set; } = null!;
    public string Color { get; set; } = null!;
    public string ProviderId { get; set; } = null!;
    public double TimeLostInJokerCar { get; set; }
    public double DefaultLapTime { get; set; }
    public int PitPosition { get; set; }
    public bool IsInMyTeam { get; set; }
    /// <summary>
    /// Flag special pour les voitures à prendre en ligne de mire dans toutes les classes
    /// </summary>
    public bool IsEnemyToFollow { get; set; }
    public bool Watch { get; set; }
    public int? LapStint { get; set; }
    public double? PitStopTime { get; set; }
    public double? LastPitStopTime { get; set; }
    public string TyreManufacturer { get; set; } = null!;
    public bool IsSafetyCar { get; set; }
    public string Ghosts { get; set; } = null!;

    [Ignore]
    public new object Key
    {
        get => Id;
        // Null leaves Id unchanged; any other value must be a boxed long, because unboxing a boxed
        // int throws InvalidCastException.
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
    public string SqlExist { get => $"select * from {Table.Car} where Id = ? or (EventId = ? and CarNumber = ?)"; }

    [Ignore]
    public object[] SqlExistParams { get => new object[] { Id, EventId, CarNumber }; }

    [Ignore]
    public string MemoryCacheKey => Id.ToString();
    #endregion

    #region Conversion methods
    public static implicit operator Car(CarDB car )
    {
        if (car == null)
            return null;
        // An int stored in PitPosition that is not a defined CarPitStopPosition member falls back
        // to None rather than becoming an undefined enum value.
        CarPitStopPosition pitStopPosition = CarPitStopPosition.None;
        if (Enum.IsDefined(typeof(CarPitStopPosition), car.PitPosition))
            pitStopPosition = (CarPitStopPosition)car.PitPosition;
        // A DefaultLapTime of zero or less reads back as null, mirroring the null-to-zero write
        // below; a model value of -3 is stored as -3 and returns as null. A null ghost
        // deserialization becomes an empty list before it is wrapped.
        return new Car()
        {
            Id = car.Id,
            EventId = car.EventId,
            CarNumber = car.CarNumber,
            TeamName = car.TeamName,
            Category = car.Category,
            Color = car.Color,
            ProviderId = car.ProviderId,
            DefaultLapTime = car.DefaultLapTime > 0d ? car.DefaultLapTime : null ,
            PitPosition = pitStopPosition,
            IsInMyTeam = car.IsInMyTeam,
            IsEnemyToFollow = car.IsEnemyToFollow,
            Watch = car.Watch,
            LapStint = car.LapStint,
            PitStopTime = car.PitStopTime,
            LastPitStopTime = car.LastPitStopTime,
            TyreManufacturer = car.TyreManufacturer,
            IsSafetyCar = car.IsSafetyCar,
            Ghosts = new(Ghost.DeSerializeGhostsToJSON(car.Ghosts) ?? new())
        };
    }

    public static implicit operator CarDB(Car car)
    {
        if (ReferenceEquals(car, null))
            return null;
        // A null DefaultLapTime is stored as 0, the pit position as its enum's int value, and
        // Ghosts as one JSON string.
        return new CarDB()
        {
            Id = car.Id,
            EventId = car.EventId,
            CarNumber = car.CarNumber,
            TeamName = car.TeamName,
            Category = car.Category,
            Color = car.Color,
            ProviderId = car.ProviderId,
            DefaultLapTime = car.DefaultLapTime ?? 0d,
            PitPosition = (int)car.PitPosition,
            IsInMyTeam = car.IsInMyTeam,
            IsEnemyToFollow = car.IsEnemyToFollow,
            Watch = car.Watch,
            LapStint = car.LapStint,
            PitStopTime = car.PitStopTime,
            LastPitStopTime = car.LastPitStopTime,
            TyreManufacturer = car.TyreManufacturer,
            IsSafetyCar = car.IsSafetyCar,
            Ghosts = Ghost.SerializeGhostsToJSON(car.Ghosts)
        };
    }

    /// <summary>
    /// Both methods go through the implicit operators, so ConvertToDb(null) returns null.
    /// </summary>
    public Car ConvertToModel() => this;

    public CarDB ConvertToDb(Car obj) => obj;
    #endregion
}
