namespace Atom.Mvp.DataManager
{
    /// <summary>
    /// Message names of the persistent data managers.
    /// </summary>
    public static class MsgSystem
    {
        /// <summary>
        /// Asks the handler to write the persistent data managers.
        /// </summary>
        public const string WritePersistantDataManagers = "WritePersistantDataManagers";
    }
}
