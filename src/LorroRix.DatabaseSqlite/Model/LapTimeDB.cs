/*
 * Maps a LapTime row to and from ObjectData.LapTime, storing LapType and TimeType as ints. The
 * existence query matches by Id, optionally by ExternalId within the session, or by SessionId,
 * CarId and LapNumber, so TimeType is not part of a lap's identity. CanUpdate requires the same
 * car, session and lap and at least one changed field. PreserveUserUpdates copies the stored
 * usage, retirement, tyre-change and comment values, plus ReceivedTime, onto the incoming lap, and
 * takes the stored DriverId only when the incoming one is unset.
 */
using LorroRix.ObjectData;

namespace LorroRix.DatabaseSqlite.Model
{
    [Table("LapTime")]
    public class LapTimeDB : EntityDbBase<LapTimeDB>,
                             ObjectData.Types.IEntity,
                             IDatabase.IEntityDbExist,
                             IDatabase.IEntityDbConvertible<ObjectData.LapTime, LapTimeDB>
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        [Indexed]
        public long SessionId { get; set; }

        public long CarId { get; set; }

        /// <summary>
        /// Nullable; both null and -1 count as no driver when PreserveUserUpdates decides whether
        /// to keep the stored driver.
        /// </summary>
        public long? DriverId { get; set; }

        public int LapNumber { get; set; }

        public double Laptime { get; set; }

        public long PassingTime { get; set; }

        /// <summary>
        /// LapType and TimeType hold enum values as ints and are cast without range checks in both
        /// conversions.
        /// </summary>
        public int LapType { get; set; }

        public int TimeType { get; set; }

        public bool IsUsed { get; set; }

        public double RaceTime { get; set; }

        /// <summary>
        /// IsRetired and IsRetiredLapNumber are always replaced by the stored values in
        /// PreserveUserUpdates.
        /// </summary>
        public bool IsRetired { get; set; }

        public int IsRetiredLapNumber { get; set; }

        [Indexed]
        public string? ExternalId { get; set; }

        public long ReceivedTime { get; set; }

        public bool IsManualTyreChange { get; set; }

        public bool IsTyreChanged { get; set; }

        /// <summary>
        /// Always taken from the stored row in PreserveUserUpdates, so an incoming comment never
        /// survives a replacement.
        /// </summary>
        public string? Comment { get; set; }

        #region implementations for IDbExtension ------------------------------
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

        [Ignore]
        public string SqlExist
        {
            get
            {
                // Present only for a non-blank ExternalId, together with the matching pair of
                // values in SqlExistParams.
                string externalIdClause = !string.IsNullOrWhiteSpace(this.ExternalId) ? "or (ExternalId = ? and SessionId = ?)" : string.Empty;
                // Without TimeType in the key, two laps of the same car, session and lap number
                // match each other whatever their time type.
                return "select * from LapTime where Id = ? " + externalIdClause + " or (SessionId = ? and CarId = ? and LapNumber = ?)";
            }
        }

        [Ignore]
        public object[] SqlExistParams
        {
            // Six values with an ExternalId, otherwise four, in placeholder order; SessionId
            // appears twice in the first case.
            get => !string.IsNullOrWhiteSpace(this.ExternalId) ? new object[] { Id, ExternalId, SessionId, SessionId, CarId, LapNumber } : new object[] { Id, SessionId, CarId, LapNumber };
        }

        [Ignore]
        public string? MemoryCacheKey => Id.ToString();
        #endregion implementations for IDbExtension ----------------------------

        #region implementations for IDbConvertable -----------------------------
        /// <summary>
        /// Int columns are cast back to StaticData.LapType and StaticData.TimeType; all other
        /// fields are copied one to one.
        /// </summary>
        public static implicit operator ObjectData.LapTime(LapTimeDB lp)
        {
            if (lp == null) return null!;

            return new ObjectData.LapTime
            {
                Id = lp.Id,
                CarId = lp.CarId,
                DriverId = lp.DriverId,
                IsUsed = lp.IsUsed,
                Laptime = lp.Laptime,
                LapNumber = lp.LapNumber,
                LapType = (StaticData.LapType)lp.LapType,
                PassingTime = lp.PassingTime,
                RaceTime = lp.RaceTime,
                SessionId = lp.SessionId,
                TimeType = (StaticData.TimeType)lp.TimeType,
                IsRetired = lp.IsRetired,
                IsRetiredLapNumber = lp.IsRetiredLapNumber,
                ExternalId = lp.ExternalId,
                ReceivedTime = lp.ReceivedTime,
                IsManualTyreChange = lp.IsManualTyreChange,
                IsTyreChanged = lp.IsTyreChanged,
                Comment = lp.Comment,
            };
        }

        public static implicit operator LapTimeDB(ObjectData.LapTime lp)
        {
            if (lp == null) return null!;

            return new LapTimeDB
            {
                Id = lp.Id,
                CarId = lp.CarId,
                DriverId = lp.DriverId,
                IsUsed = lp.IsUsed,
                Laptime = lp.Laptime,
                LapNumber = lp.LapNumber,
                LapType = (int)lp.LapType,
                PassingTime = lp.PassingTime,
                RaceTime = lp.RaceTime,
                SessionId = lp.SessionId,
                TimeType = (int)lp.TimeType,
                IsRetired = lp.IsRetired,
                IsRetiredLapNumber = lp.IsRetiredLapNumber,
                ExternalId = lp.ExternalId,
                ReceivedTime = lp.ReceivedTime,
                IsManualTyreChange = lp.IsManualTyreChange,
                IsTyreChanged = lp.IsTyreChanged,
                Comment = lp.Comment,
            };
        }

        public ObjectData.LapTime ConvertToModel() => this;

        public LapTimeDB ConvertToDb(ObjectData.LapTime obj) => obj;
        #endregion implementations for IDbConvertable --------------------------
        /// <summary>
        /// Null returns false, and so does a stored row whose car, session or lap number differs
        /// from this one. Otherwise it returns true if any listed field differs, e.g. only Laptime
        /// 92.4 against a stored 92.5. Strings are compared by value and ReceivedTime is left out.
        /// Several of the compared fields (IsUsed, IsRetired, Comment and others) are the ones
        /// PreserveUserUpdates overwrites with stored values.
        /// </summary>
        public override bool CanUpdate(LapTimeDB entityDb)
        {
            if (entityDb == null)
                return false;

            if (entityDb.CarId != this.CarId || entityDb.SessionId != this.SessionId || entityDb.LapNumber != this.LapNumber)
                return false;

            return entityDb.RaceTime != this.RaceTime ||
                   entityDb.PassingTime != this.PassingTime ||
                   entityDb.IsRetired != this.IsRetired ||
                   entityDb.IsRetiredLapNumber != this.IsRetiredLapNumber ||
                   entityDb.IsUsed != this.IsUsed ||
                   entityDb.Laptime != this.Laptime ||
                   entityDb.LapType != this.LapType ||
                   entityDb.TimeType != this.TimeType ||
                   entityDb.ExternalId != this.ExternalId ||
                   entityDb.DriverId != this.DriverId ||
                   entityDb.IsManualTyreChange != this.IsManualTyreChange ||
                   entityDb.IsTyreChanged != this.IsTyreChanged ||
                   entityDb.Comment != this.Comment;
        }

        /// <summary>
        /// A null entityDb returns without changes; otherwise the assignments below replace
        /// incoming values with stored ones unconditionally, even when the stored value is false or
        /// null.
        /// </summary>
        public override void PreserveUserUpdates(LapTimeDB entityDb)
        {
            if (entityDb == null)
                return;

            this.IsUsed = entityDb.IsUsed;
            this.IsRetired = entityDb.IsRetired;
            this.IsRetiredLapNumber = entityDb.IsRetiredLapNumber;
            this.ReceivedTime = entityDb.ReceivedTime;
            this.IsManualTyreChange = entityDb.IsManualTyreChange;
            this.IsTyreChanged = entityDb.IsTyreChanged;
            this.Comment = entityDb.Comment;

            // Only preserve DriverId if the incoming entity doesn't already have one set.
            // When the incoming entity has no DriverId or DriverId == -1 (default/unset),
            // fall back to the existing value to preserve prior user assignments.
            if (this.DriverId == null || this.DriverId.Value == -1)
            {
                // Incoming DriverId -1 with a stored 12 becomes 12. A stored null or -1 leaves the
                // incoming value as it is, and an incoming 5 is kept whatever is stored.
                if (entityDb.DriverId.HasValue && entityDb.DriverId.Value > -1)
                {
                    this.DriverId = entityDb.DriverId;
                }
            }
        }
    }
}
