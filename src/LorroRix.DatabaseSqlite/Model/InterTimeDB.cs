/*
 * Maps an InterTime row to and from ObjectData.InterTime. The existence query matches by Id,
 * optionally by ExternalId within the session, or by SessionId, CarId, LapNumber and TimeType.
 * CanUpdate allows a write only when the stored row has the same natural key and differs in a
 * timing value, ExternalId or DriverId, so an identical resend is skipped. PreserveUserUpdates
 * keeps the stored ReceivedTime.
 */
using LorroRix.ObjectData;

namespace LorroRix.DatabaseSqlite.Model
{
    [Table("InterTime")]
    public class InterTimeDB : EntityDbBase<InterTimeDB>,
                               ObjectData.Types.IEntity,
                               IDatabase.IEntityDbExist,
                               IDatabase.IEntityDbConvertible<ObjectData.InterTime, InterTimeDB>
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public long CarId { get; set; }

        [Indexed]
        public long SessionId { get; set; }

        public int TimeType { get; set; }

        public int LapNumber { get; set; }

        public double IntermediaryTime { get; set; }

        public long PassingTime { get; set; }

        public double RaceTime { get; set; }

        [Indexed]
        public string? ExternalId { get; set; }

        public long ReceivedTime { get; set; }

        /// <summary>
        /// A non-nullable long compared directly in CanUpdate, so any change of driver counts as a
        /// difference.
        /// </summary>
        public long DriverId { get; set; }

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
                // Added only for a non-blank ExternalId, matching the two extra values that
                // SqlExistParams adds in that case.
                string externalIdClause = !string.IsNullOrWhiteSpace(this.ExternalId) ? "or (ExternalId = ? and SessionId = ?)" : string.Empty;
                return "select * from InterTime where Id = ? " + externalIdClause + " or (SessionId = ? and CarId = ? and LapNumber = ? and TimeType = ?)";
            }
        }

        [Ignore]
        public object[] SqlExistParams
        {
            // Seven values with an ExternalId (Id, ExternalId, SessionId, SessionId, CarId,
            // LapNumber, TimeType), otherwise five; the order follows the placeholders in
            // SqlExist.
            get => !string.IsNullOrWhiteSpace(this.ExternalId) ? new object[] { Id, ExternalId, SessionId, SessionId, CarId, LapNumber, TimeType } : new object[] { Id, SessionId, CarId, LapNumber, TimeType };
        }

        [Ignore]
        public string? MemoryCacheKey => Id.ToString();

        #region implementations for IDbConvertable -----------------------------
        public static implicit operator ObjectData.InterTime(InterTimeDB inter)
        {
            if (inter == null) return null!;

            return new ObjectData.InterTime
            {
                Id = inter.Id,
                CarId = inter.CarId,
                SessionId = inter.SessionId,
                TimeType = (StaticData.TimeType)inter.TimeType,
                PassingTime = inter.PassingTime,
                RaceTime = inter.RaceTime,
                LapNumber = inter.LapNumber,
                IntermediaryTime = inter.IntermediaryTime,
                ExternalId = inter.ExternalId,
                ReceivedTime = inter.ReceivedTime,
                DriverId = inter.DriverId,
            };
        }

        public static implicit operator InterTimeDB(ObjectData.InterTime inter)
        {
            if (inter == null) return null!;

            return new InterTimeDB
            {
                Id = inter.Id,
                CarId = inter.CarId,
                SessionId = inter.SessionId,
                TimeType = (int)inter.TimeType,
                PassingTime = inter.PassingTime,
                RaceTime = inter.RaceTime,
                LapNumber = inter.LapNumber,
                IntermediaryTime = inter.IntermediaryTime,
                ExternalId = inter.ExternalId,
                ReceivedTime = inter.ReceivedTime,
                DriverId = inter.DriverId,
            };
        }

        public ObjectData.InterTime ConvertToModel() => this;

        public InterTimeDB ConvertToDb(ObjectData.InterTime obj) => obj;
        #endregion implementations for IDbConvertable --------------------------
        /// <summary>
        /// Returns false for null and for a stored row found by Id or ExternalId whose car,
        /// session, lap or TimeType differs. For the same key it returns true only if a value
        /// differs, e.g. IntermediaryTime 31.2 against a stored 31.25 gives true, while all values
        /// equal gives false. Doubles are compared exactly, and ReceivedTime is not compared at
        /// all.
        /// </summary>
        public override bool CanUpdate(InterTimeDB entityDb)
        {
            if (entityDb == null)
                return false;

            return this.CarId == entityDb.CarId && this.SessionId == entityDb.SessionId && this.LapNumber == entityDb.LapNumber && this.TimeType == entityDb.TimeType &&
                   (this.IntermediaryTime != entityDb.IntermediaryTime ||
                    this.PassingTime != entityDb.PassingTime ||
                    this.RaceTime != entityDb.RaceTime ||
                    this.ExternalId != entityDb.ExternalId ||
                    this.DriverId != entityDb.DriverId);
        }

        /// <summary>
        /// Keeps the stored ReceivedTime; a null entityDb changes nothing.
        /// </summary>
        public override void PreserveUserUpdates(InterTimeDB entityDb)
        {
            if (entityDb == null)
                return;

            this.ReceivedTime = entityDb.ReceivedTime;
        }
    }
}
