namespace Atom.Core
{
    /// <summary>
    /// Paths of the application: its data folder (under the manufacturer and application names)
    /// and its install folder.
    /// </summary>
    public static class PathTools
    {
        public enum AppDataDirectoryType
        {
            LocalApplicationData,
            ApplicationData,
            CommonApplicationData
        }

        private static string _appName = string.Empty;
        private static string _appManufacturer = string.Empty;
        private static AppDataDirectoryType _appDataDirectoryType = AppDataDirectoryType.LocalApplicationData;

        public static void SetAppName(string name) => _appName = name ?? string.Empty;

        public static void SetAppManufacturer(string manufacturer) => _appManufacturer = manufacturer ?? string.Empty;

        public static void SetAppDataDirectoryType(AppDataDirectoryType type) => _appDataDirectoryType = type;

        /// <summary>
        /// Path under the application data folder of the chosen type; a rooted path is kept as it is.
        /// </summary>
        public static string GetApplicationDataPath(string path)
        {
            Environment.SpecialFolder folder = _appDataDirectoryType switch
            {
                AppDataDirectoryType.ApplicationData => Environment.SpecialFolder.ApplicationData,
                AppDataDirectoryType.CommonApplicationData => Environment.SpecialFolder.CommonApplicationData,
                _ => Environment.SpecialFolder.LocalApplicationData
            };
            return Combine(Path.Combine(Environment.GetFolderPath(folder), _appManufacturer, _appName), path);
        }

        /// <summary>
        /// Path under the local application data folder; with createDirectory its parent folder is
        /// created.
        /// </summary>
        public static string GetApplicationLocalAppDataPath(string path = "", bool createDirectory = true)
        {
            string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), _appManufacturer, _appName);
            string result = Combine(root, path);
            if (createDirectory)
            {
                string dir = Path.GetDirectoryName(result);
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
            }
            return result;
        }

        /// <summary>
        /// Path relative to the folder the application runs from.
        /// </summary>
        public static string GetFullPathFromApplication(string path)
        {
            return Combine(AppContext.BaseDirectory, path);
        }

        public static string ConcatPath(string path1, string path2)
        {
            return Path.Combine(path1 ?? string.Empty, (path2 ?? string.Empty).TrimStart('\\', '/'));
        }

        /// <summary>
        /// Copies a file into a folder (created if missing) under the given name; false on failure.
        /// </summary>
        public static bool CopyFile(string sourceFile, string destDirectory, string fileName)
        {
            try
            {
                Directory.CreateDirectory(destDirectory);
                File.Copy(sourceFile, Path.Combine(destDirectory, fileName), true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string Combine(string root, string path)
        {
            if (string.IsNullOrEmpty(path))
                return root;
            if (Path.IsPathFullyQualified(path))
                return path;
            return Path.GetFullPath(ConcatPath(root, path.Replace('\\', Path.DirectorySeparatorChar)));
        }
    }
}
