/*
 * Maps an InOutTime row to and from ObjectData.InOutTime, storing TimeType as an int. The
 * existence query is assembled at runtime: it matches by Id, then optionally by ExternalId within
 * the session, then by the natural key SessionId, CarId, LapNumber and TimeType. For the three
 * timing-passing types PassingTime joins that key, so several passings in one lap stay separate
 * rows. SqlExist and SqlExistParams must change together because placeholders bind by position.
 * PreserveUserUpdates keeps the stored ReceivedTime when a row is replaced.
 */
using LorroRix.ObjectData;

namespace LorroRix.DatabaseSqlite.Model
{
    [Table("InOutTime")]
    public class InOutTimeDB : EntityDbBase<InOutTimeDB>,
                               ObjectData.Types.IEntity,
                               IDatabase.IEntityDbExist,
                               IDatabase.IEntityDbConvertible<ObjectData.InOutTime, InOutTimeDB>
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public long CarId { get; set; }

        [Indexed]
        public long SessionId { get; set; }

        /// <summary>
        /// Integer value of StaticData.TimeType; the conversions cast it both ways without checking
        /// that the value is defined.
        /// </summary>
        public int TimeType { get; set; }

        public int LapNumber { get; set; }

        public double InOutTime { get; set; }

        public long PassingTime { get; set; }

        public double RaceTime { get; set; }

        [Indexed]
        public string? ExternalId { get; set; }

        /// <summary>
        /// Taken from the already stored row by PreserveUserUpdates, so a replacement keeps the
        /// first receive time.
        /// </summary>
        public long ReceivedTime { get; set; }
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
                // The ExternalId clause is added only for a non-blank ExternalId; null, empty and
                // whitespace-only values all leave it out.
                string externalIdClause = !string.IsNullOrWhiteSpace(this.ExternalId) ? "or (ExternalId = ? and SessionId = ?)" : string.Empty;
                // Passing types add PassingTime to the natural key, so two passings of the same
                // car in the same lap with different PassingTime values do not match each other.
                if (this.TimeType == (int)StaticData.TimeType.TIMINGPASSING ||
                    this.TimeType == (int)StaticData.TimeType.TIMINGPASSING_INIT ||
                    this.TimeType == (int)StaticData.TimeType.TIMINGPASSING_UNKNOWN)
                {
                    return "select * from InOutTime where Id = ? " + externalIdClause + " or (SessionId = ? and CarId = ? and LapNumber = ? and TimeType = ? and PassingTime = ?)"; // Multiple Passings per lap are possible with TP-Line Decoder
                }

                // Placeholder order is Id, then ExternalId and SessionId when the clause is
                // present, then SessionId, CarId, LapNumber and TimeType.
                return "select * from InOutTime where Id = ? " + externalIdClause + " or (SessionId = ? and CarId = ? and LapNumber = ? and TimeType = ?)";
            }
        }

        [Ignore]
        public object[] SqlExistParams
        {
            // With ExternalId "A7" the array has eight values, SessionId twice because two
            // placeholders need it; without ExternalId it has six. PassingTime is always the last
            // element in both arrays.
            get => !string.IsNullOrWhiteSpace(this.ExternalId) ? new object[] { Id, ExternalId, SessionId, SessionId, CarId, LapNumber, TimeType, PassingTime } : new object[] { Id, SessionId, CarId, LapNumber, TimeType, PassingTime };
        }

        [Ignore]
        public string? MemoryCacheKey => Id.ToString();
        #endregion implementations for IDbExtension ----------------------------

        #region implementations for IDbConvertable -----------------------------
        /// <summary>
        /// The int is cast straight to the enum, and the model's InOut_Time maps to the InOutTime
        /// column.
        /// </summary>
        public static implicit operator ObjectData.InOutTime(InOutTimeDB inout)
        {
            if (inout == null) return null!;

            return new ObjectData.InOutTime
            {
                Id = inout.Id,
                CarId = inout.CarId,
                InOut_Time = inout.InOutTime,
                LapNumber = inout.LapNumber,
                PassingTime = inout.PassingTime,
                RaceTime = inout.RaceTime,
                SessionId = inout.SessionId,
                TimeType = (StaticData.TimeType)inout.TimeType,
                ExternalId = inout.ExternalId,
                ReceivedTime = inout.ReceivedTime,
            };
        }

        public static implicit operator InOutTimeDB(ObjectData.InOutTime inout)
        {
            if (inout == null) return null!;

            return new InOutTimeDB
            {
                Id = inout.Id,
                CarId = inout.CarId,
                InOutTime = inout.InOut_Time,
                LapNumber = inout.LapNumber,
                PassingTime = inout.PassingTime,
                RaceTime = inout.RaceTime,
                SessionId = inout.SessionId,
                TimeType = (int)inout.TimeType,
                ExternalId = inout.ExternalId,
                ReceivedTime = inout.ReceivedTime,
            };
        }

        public ObjectData.InOutTime ConvertToModel() => this;

        public InOutTimeDB ConvertToDb(ObjectData.InOutTime obj) => obj;
        #endregion implementations for IDbConvertable --------------------------

        /// <summary>
        /// Only ReceivedTime is carried over from the stored row; a null entityDb leaves this
        /// instance unchanged.
        /// </summary>
        public override void PreserveUserUpdates(InOutTimeDB entityDb)
        {
            if (entityDb == null)
                return;

            this.ReceivedTime = entityDb.ReceivedTime;
        }
    }
}
