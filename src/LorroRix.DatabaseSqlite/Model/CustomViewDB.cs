/*
 * Maps a named custom view of an event to and from the CustomView model. Its items stay as an
 * unparsed JSON string in JsonItems. Existence is tested by Id, or by the same name within the
 * same event.
 */
using LorroRix.IDatabase;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using SQLite;

namespace LorroRix.DatabaseSqlite.Model
{
    [Table(Table.CustomView)]
    public class CustomViewDB : EntityDbBase<CustomViewDB>,
        IEntity, IEntityDbExist, IEntityDbConvertible<CustomView, CustomViewDB>
    {
        #region Properties
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }

        [Indexed]
        public long EventId { get; set; }
        public string Name { get; set; } = null!;
        public string JsonItems { get; set; } = null!;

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
                // Non-null values must be a boxed long; a null leaves Id unchanged.
                Id = (long)value;
            }
        }
        #endregion

        #region ICacheable

        /// <summary>
        /// An unsaved view keeps Id 0 until SQLite assigns one, so any value of 0 or less means
        /// new.
        /// </summary>
        public bool IsNewEntity => Id <= 0;

        [Ignore]
        public string SqlExist => $"select * from {Table.CustomView} where Id = ? or (eventId = ? and Name = ?)";

        [Ignore]
        public object[] SqlExistParams { get => [Id, EventId, Name ]; }

        [Ignore]
        public string MemoryCacheKey => Id.ToString();

        #endregion

        #region Conversion

        public static implicit operator CustomView(CustomViewDB ev)
        {
            if (ev == null)
                return null;
            return new CustomView()
            {
                Id = ev.Id,
                EventId = ev.EventId,
                Name = ev.Name,
                JsonItems = ev.JsonItems,
            };
        }

        /// <summary>
        /// A field-for-field copy, the mirror of the operator above; a null input gives null.
        /// </summary>
        public static implicit operator CustomViewDB(CustomView ev)
        {
            if (ev == null)
                return null;
            return new CustomViewDB()
            {
                Id = ev.Id,
                EventId = ev.EventId,
                Name = ev.Name,
                JsonItems = ev.JsonItems
            };
        }

        /// <summary>
        /// Both delegate to the implicit operators.
        /// </summary>
        public CustomView ConvertToModel() => this;

        public CustomViewDB ConvertToDb(CustomView obj) => obj;

        #endregion
    }
}
