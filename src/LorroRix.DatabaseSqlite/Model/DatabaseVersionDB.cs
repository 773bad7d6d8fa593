/*
 * A DatabaseVersion table row holding a version string and its date, keyed by a caller-supplied
 * Id.
 */
using SQLite;

namespace LorroRix.DatabaseSqlite.Model
{
    [Table("DatabaseVersion")]
    public class DatabaseVersionDB : EntityDbBase<DatabaseVersionDB>
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Version { get; set; } = null!;

        public DateTime DateVersion { get; set; }
    }
}
