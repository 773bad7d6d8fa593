/*
 * Maps an Event table row to and from ObjectData.Event, storing the video stream list as one
 * string produced by the Event serialization helpers and rebuilding it into an
 * ObservableCollection on read. Existence is checked by Id alone. Because it overrides nothing
 * from EntityDbBase, CanUpdate always returns true and PreserveUserUpdates leaves the incoming
 * values untouched.
 */
using LorroRix.ObjectData;

namespace LorroRix.DatabaseSqlite.Model
{
    [Table("Event")]
    public class EventDB : EntityDbBase<EventDB>,
                           ObjectData.Types.IEntity,
                           IDatabase.IEntityDbExist,
                           IDatabase.IEntityDbConvertible<ObjectData.Event, EventDB>
    {
        [PrimaryKey]
        [AutoIncrement]
        public long Id { get; set; }

        public DateTime DateEvent { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Holds the string returned by Event.SerializeVideoStreamsToJSON; it is nullable because
        /// the conversion stores whatever that helper returns.
        /// </summary>
        public string? VideoStreams { get; set; }

        /// <summary>
        /// Copied unchanged in both directions; null means no offset is stored.
        /// </summary>
        public TimeSpan? LocalTimeOffset { get; set; }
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

        /// <summary>
        /// Only the Id identifies an event here, so SqlExistParams carries just that one value.
        /// </summary>
        [Ignore]
        public string SqlExist => "select * from Event where Id = ?";

        [Ignore]
        public object[] SqlExistParams => new object[] { Id };

        [Ignore]
        public string? MemoryCacheKey => Id.ToString();
        #endregion implementations for IDbExtension ----------------------------

        #region implementations for IDbConvertable -----------------------------
        /// <summary>
        /// When deserialization returns null, an empty list is used, so the model's VideoStreams
        /// collection is never null after this conversion.
        /// </summary>
        public static implicit operator ObjectData.Event(EventDB ev)
        {
            if (ev == null) return null!;

            return new ObjectData.Event
            {
                Id = ev.Id,
                DateEvent = ev.DateEvent,
                Description = ev.Description,
                Name = ev.Name,
                VideoStreams = new System.Collections.ObjectModel.ObservableCollection<VideoStream>(ObjectData.Event.DeSerializeVideoStreamsToJSON(ev.VideoStreams) ?? new List<VideoStream>()),
                LocalTimeOffset = ev.LocalTimeOffset,
            };
        }

        /// <summary>
        /// The collection is serialized back into the single VideoStreams column; the other fields
        /// are copied one to one.
        /// </summary>
        public static implicit operator EventDB(ObjectData.Event ev)
        {
            if (ev == null) return null!;

            return new EventDB
            {
                Id = ev.Id,
                DateEvent = ev.DateEvent,
                Description = ev.Description,
                Name = ev.Name,
                VideoStreams = ObjectData.Event.SerializeVideoStreamsToJSON(ev.VideoStreams),
                LocalTimeOffset = ev.LocalTimeOffset,
            };
        }

        public ObjectData.Event ConvertToModel() => this;

        public EventDB ConvertToDb(ObjectData.Event obj) => obj;
        #endregion implementations for IDbConvertable --------------------------
    }
}
