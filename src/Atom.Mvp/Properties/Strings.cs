/*
 * Fixed texts of the layout manager: a folder name for persistence data, and error or log
 * messages, several of which end in ": " or a space so a detail can be appended.
 */
namespace Atom.Mvp.Properties
{
    /// <summary>
    /// Texts of the layout manager.
    /// </summary>
    internal static class Strings
    {
        internal const string PersistenceDataFolder = "PersistenceData";
        internal const string ClearTheLayoutErrorLog = "Layout error: ";
        internal const string TargetDirectoryNotExist = "The layout directory does not exist.";
        internal const string FailedLoadFile = "Failed to load file";
        internal const string FailedUpdatePersistenceData = "Failed to update persistence data: ";
        internal const string FailedWriteIn = "Failed to write in ";
        internal const string LayoutSetInGroups = "Layout ";
    }
}
