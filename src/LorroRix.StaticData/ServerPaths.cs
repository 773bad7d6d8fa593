/*
 * File and folder names for the server: its directory, its XML config file, the database file and
 * folder, and the folder for data stream logs.
 */
namespace LorroRix.StaticData
{
    public static class ServerPaths
    {
        public const string DirectoryName = "Server";
        public const string ConfigFileName = "ServerConfig.xml";
        public const string DbName = "LorroRix.db";
        public const string DbDirectory = "Database";
        public const string DataStreamLogs = "DataStreamLogs";
    }
}
