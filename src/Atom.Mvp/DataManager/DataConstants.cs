/*
 * Holds the fixed message texts the persistent data managers use in their errors and logs, plus a
 * helper that turns an action name into an error prefix.
 */
namespace Atom.Mvp.DataManager
{
    /// <summary>
    /// Messages of the persistent data managers.
    /// </summary>
    public static class DataConstants
    {
        public const string DESACTIVE = "Persistent data managers are disabled.";
        public const string DIR_DATAMNG_PATH_NOT_SET = "The directory of the persistent data managers is not set.";
        public const string NO_DATASOURCE_SET = "No data source is set.";
        public const string NO_FILE_FOUND = "No file found.";
        public const string NO_DATAMNG_FOUND_FOR_TYPE = "No data manager found for this data type.";
        public const string NO_DATAMNG_DATATYPE_FOUND = "No data type given.";
        public const string DATAMNG_INVALID_CONFIG = "Invalid data manager configuration.";
        public const string DATAMNG_INVALID_FILENAME = "Invalid file name.";
        /// <summary>
        /// Ends with ": " so that the name of the offending file can be appended directly after it.
        /// </summary>
        public const string DATAMNG_INTRUSION = "Unreadable or altered data manager file: ";
        /// <summary>
        /// An action name rather than a message: DELETE.Failed() gives "Delete failed: ", ready for
        /// the error text to follow.
        /// </summary>
        public const string DELETE = "Delete";

        /// <summary>
        /// "action failed: ", to prefix an error message.
        /// </summary>
        public static string Failed(this string action) => action + " failed: ";
    }
}
