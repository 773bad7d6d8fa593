/*
 * Maps a Driver table row to and from ObjectData.Driver, storing the four driving-time limits as
 * nullable seconds and turning them into TimeSpan values when read. The existence query finds a
 * stored row either by Id or by the pair CarId and ProviderId. When an incoming driver replaces a
 * stored one, PreserveUserUpdates keeps the stored short name, color and non-Solid line style.
 * ConvertToModel and ConvertToDb only invoke the implicit operators, so every field mapping lives
 * in those two operators.
 */
using System.ComponentModel;

namespace LorroRix.DatabaseSqlite.Model
{
    [Table("Driver")]
    public class DriverDB : EntityDbBase<DriverDB>,
                            ObjectData.Types.IEntity,
                            IDatabase.IEntityDbExist,
                            IDatabase.IEntityDbConvertible<ObjectData.Driver, DriverDB>
    {
        /// <summary>
        /// Auto-incremented by the database; IsNewEntity treats any Id of zero or below as a row
        /// not yet stored.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        /// <summary>
        /// Indexed because it is used, together with ProviderId, in the fallback match of SqlExist.
        /// </summary>
        [Indexed]
        public long CarId { get; set; }

        public string Name { get; set; }

        public string Category { get; set; }

        public int Order { get; set; }

        public string ProviderId { get; set; }

        public bool IsUsed { get; set; }

        public string ShortName { get; set; }

        /// <summary>
        /// Driving-time values are kept as seconds in a double; null passes through both
        /// conversions as null and is never turned into zero.
        /// </summary>
        public double? DrivingTimeWindowSize { get; set; }

        public double? DrivingTimeMaxTimeInWindow { get; set; }

        public double? DrivingTimeMaxTimeInRace { get; set; }

        public double? DrivingTimeMinTimeInRace { get; set; }

        public string Color { get; set; }

        /// <summary>
        /// PreserveUserUpdates treats Solid as the unchanged default, so a stored Solid style never
        /// overrides the incoming style.
        /// </summary>
        public StaticData.GraphLineStyle DriverLineStyle { get; set; }
        #region implementations for IDbExtension ------------------------------
        [Ignore]
        public object Key
        {
            get => Id;
            // Null is ignored and leaves Id unchanged; any other value is unboxed with a long
            // cast, so a boxed int or string throws InvalidCastException.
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
        /// Placeholders bind in the order of SqlExistParams: Id, CarId, ProviderId. Under SQL rules
        /// a null ProviderId never satisfies "ProviderId = ?", so such drivers match only by Id.
        /// </summary>
        [Ignore]
        public string SqlExist => "select * from Driver where Id = ? or (CarId = ? and ProviderId = ?)";

        [Ignore]
        public object[] SqlExistParams => new object[] { Id, CarId, ProviderId };

        [Ignore]
        public string? MemoryCacheKey => Id.ToString();
        #endregion implementations for IDbExtension ----------------------------

        #region implementations for IDbConvertable -----------------------------
        /// <summary>
        /// Each nullable seconds value becomes TimeSpan.FromSeconds, e.g. 5400.0 gives 01:30:00; a
        /// null source driver gives null.
        /// </summary>
        public static implicit operator ObjectData.Driver(DriverDB driver)
        {
            if (driver == null)
                return null!;

            return new ObjectData.Driver
            {
                Id = driver.Id,
                CarId = driver.CarId,
                Category = driver.Category,
                Name = driver.Name,
                Order = driver.Order,
                ProviderId = driver.ProviderId,
                IsUsed = driver.IsUsed,
                ShortName = driver.ShortName,
                DrivingTimeMaxTimeInRace = driver.DrivingTimeMaxTimeInRace == null ? null : TimeSpan.FromSeconds((double)driver.DrivingTimeMaxTimeInRace),
                DrivingTimeMaxTimeInWindow = driver.DrivingTimeMaxTimeInWindow == null ? null : TimeSpan.FromSeconds((double)driver.DrivingTimeMaxTimeInWindow),
                DrivingTimeMinTimeInRace = driver.DrivingTimeMinTimeInRace == null ? null : TimeSpan.FromSeconds((double)driver.DrivingTimeMinTimeInRace),
                DrivingTimeWindowSize = driver.DrivingTimeWindowSize == null ? null : TimeSpan.FromSeconds((double)driver.DrivingTimeWindowSize),
                Color = driver.Color,
                DriverLineStyle = driver.DriverLineStyle
            };
        }

        /// <summary>
        /// The reverse mapping uses TotalSeconds, e.g. 01:30:00 gives 5400.0, with fractional
        /// seconds kept in the double.
        /// </summary>
        public static implicit operator DriverDB(ObjectData.Driver driver)
        {
            if (driver == null)
                return null!;

            return new DriverDB
            {
                Id = driver.Id,
                CarId = driver.CarId,
                Category = driver.Category,
                Name = driver.Name,
                Order = driver.Order,
                ProviderId = driver.ProviderId,
                IsUsed = driver.IsUsed,
                ShortName = driver.ShortName,
                DrivingTimeMaxTimeInRace = driver.DrivingTimeMaxTimeInRace == null ? null : driver.DrivingTimeMaxTimeInRace.Value.TotalSeconds,
                DrivingTimeMaxTimeInWindow = driver.DrivingTimeMaxTimeInWindow == null ? null : driver.DrivingTimeMaxTimeInWindow.Value.TotalSeconds,
                DrivingTimeMinTimeInRace = driver.DrivingTimeMinTimeInRace == null ? null : driver.DrivingTimeMinTimeInRace.Value.TotalSeconds,
                DrivingTimeWindowSize = driver.DrivingTimeWindowSize == null ? null : driver.DrivingTimeWindowSize.Value.TotalSeconds,
                Color = driver.Color,
                DriverLineStyle = driver.DriverLineStyle
            };
        }

        public ObjectData.Driver ConvertToModel() => this;

        public DriverDB ConvertToDb(ObjectData.Driver obj) => obj;
        #endregion implementations for IDbConvertable --------------------------

        /// <summary>
        /// Copies a stored value onto this incoming instance only where the stored one is set: a
        /// non-empty ShortName, a non-empty Color, or a line style other than Solid. For example,
        /// stored ShortName "ABC" with incoming "XYZ" leaves "ABC"; stored "" leaves "XYZ". A null
        /// entityDb changes nothing because of the null-conditional checks.
        /// </summary>
        public override void PreserveUserUpdates(DriverDB entityDb)
        {
            if (!string.IsNullOrEmpty(entityDb?.ShortName))
            {
                this.ShortName = entityDb.ShortName;
            }

            if (!string.IsNullOrEmpty(entityDb?.Color))
            {
                this.Color = entityDb.Color;
            }

            if (entityDb != null && entityDb.DriverLineStyle != StaticData.GraphLineStyle.Solid)
            {
                this.DriverLineStyle = entityDb.DriverLineStyle;
            }
        }
    }
}
