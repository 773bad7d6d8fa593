/*
 * Stores one custom field value scoped to an event and, optionally, a car, a session and a lap,
 * and converts it to and from the CustomValue model. The model uses 0 for an absent scope while
 * the row uses null. Writing maps any value of 0 or less to null, and reading maps null back to 0.
 * SqlExist finds the row that an incoming value corresponds to, and CanUpdate says whether its
 * payload changed.
 */
using LorroRix.IDatabase;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using SQLite;

namespace LorroRix.DatabaseSqlite.Model
{
    [Table(Table.CustomValue)]
    public class CustomValueDB : EntityDbBase<CustomValueDB>, IEntity, IEntityDbExist, IEntityDbConvertible<CustomValue, CustomValueDB>
    {
        #region Properties
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        public long CustomFieldId { get; set; }

        public long EventId { get; set; }

        public long? CarId { get; set; }

        [Indexed]
        public long? SessionId { get; set; }

        /// <summary>
        /// Stocke le tour de la voiture à qui la valeur appartient. (0 = Tous)
        /// </summary>
        public int? LapNumber { get; set; }

        public string StringValue { get; set; } = null!;

        public double? NumberValue { get; set; }

        public double? TimespanValue { get; set; }

        public DateTime LastUpdateDateUtc { get; set; }
        #endregion

        #region Initializers

        #endregion

        #region IEntity

        [Ignore]
        public new object Key
        {
            get => Id;
            set
            {
                if (value == null)
                    return;
                // Null is ignored; other values must be a boxed long or the unboxing cast throws.
                Id = (long)value;
            }
        }
        #endregion

        #region ICacheable

        [Ignore]
        public bool IsNewEntity => Id <= 0;

        /// <summary>
        /// CarId, SessionId and LapNumber are compared with IS, so a null scope column matches a
        /// null parameter.
        /// </summary>
        [Ignore]
        public string SqlExist => $"select * from {Table.CustomValue} where Id = ? or (eventId = ? and customfieldId = ? and carId is ? and sessionId is ? and lapNumber is ?)";

        [Ignore]
        public object[] SqlExistParams => [Id, EventId, CustomFieldId, CarId, SessionId, LapNumber ];

        /// <summary>
        /// Null scopes become 0 before GenerateKey, so a null CarId and a CarId of 0 yield the same
        /// key; note that this call passes CarId before SessionId.
        /// </summary>
        [Ignore]
        public string MemoryCacheKey => CustomValue.GenerateKey(EventId, CarId.HasValue ? CarId.Value : 0, SessionId.HasValue ? SessionId.Value : 0, LapNumber.HasValue ? LapNumber.Value : 0, CustomFieldId).ToString();
        #endregion

        #region Conversion

        public static implicit operator CustomValue(CustomValueDB ev)
        {
            if (ev == null)
                return null;
            // The constructor takes SessionId before CarId, the reverse of the GenerateKey call
            // above; each null scope becomes 0.
            return new(ev.Id, ev.EventId, ev.SessionId.HasValue ? ev.SessionId.Value : 0, ev.CarId.HasValue ? ev.CarId.Value : 0, ev.LapNumber.HasValue ? ev.LapNumber.Value : 0, ev.CustomFieldId, ev.NumberValue, ev.TimespanValue, ev.StringValue, ev.LastUpdateDateUtc);
        }

        public static implicit operator CustomValueDB(CustomValue ev)
        {
            if (ev == null)
                return null;
            // A CarId, SessionId or LapNumber of zero or less is stored as null. A model with
            // CarId 0 and LapNumber 5 therefore writes CarId null and LapNumber 5, which the IS
            // comparisons in SqlExist can match against a null parameter.
            return new CustomValueDB()
            {
                Id = ev.Id,
                CustomFieldId = ev.CustomFieldId,
                EventId = ev.EventId,
                CarId = ev.CarId <= 0 ? null : ev.CarId,
                LapNumber = ev.LapNumber <= 0 ? null : ev.LapNumber,
                NumberValue = ev.NumberValue,
                SessionId = ev.SessionId <= 0 ? null : ev.SessionId,
                StringValue = ev.StringValue,
                TimespanValue = ev.TimespanValue,
                LastUpdateDateUtc = ev.LastUpdateDateUtc,
            };
        }

        public CustomValue ConvertToModel() => this;

        public CustomValueDB ConvertToDb(CustomValue obj) => obj;

        /// <summary>
        /// Returns false for a null row or a row with a different scope. For a row with the same
        /// scope it returns true only when the number, timespan or string payload differs. Nullable
        /// comparisons are lifted, so null against null counts as equal and null against 4.0 counts
        /// as different. LastUpdateDateUtc is not compared. For example, with the same scope,
        /// NumberValue 3 against 4 gives true, and identical payloads give false.
        /// </summary>
        public override bool CanUpdate(CustomValueDB entityDb)
        {
            if (entityDb == null)
                return false;
            if (entityDb.CarId != CarId)
                return false;
            if (entityDb.CustomFieldId != CustomFieldId)
                return false;
            if (entityDb.EventId != EventId)
                return false;
            if (entityDb.LapNumber != LapNumber)
                return false;
            if (entityDb.SessionId != SessionId)
                return false;
            if (entityDb.NumberValue != NumberValue)
                return true;
            if (entityDb.TimespanValue != TimespanValue)
                return true;
            return entityDb.StringValue != StringValue;
        }
        #endregion
    }
}
