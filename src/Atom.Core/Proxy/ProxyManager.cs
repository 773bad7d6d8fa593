/*
 * Reads and writes the proxy setting as XML in the application data folder, and falls back to a
 * default setting when the read gives nothing.
 */
using Atom.Core.Data;

namespace Atom.Core.Proxy
{
    /// <summary>
    /// Saves the proxy setting in the application data folder.
    /// </summary>
    public static class ProxyManager
    {
        /// <summary>
        /// Computed on each access, so it uses the app name and folder type set in PathTools before
        /// the call.
        /// </summary>
        private static string FilePath => PathTools.GetApplicationDataPath("ProxySetting.xml");

        public static ProxySetting LoadProxySetting()
        {
            using var file = new FileXml<ProxySetting>(false) { FilePath = FilePath };
            // A null read gives a new ProxySetting with ProxyEnable false.
            return file.Read() ?? new ProxySetting();
        }

        public static void WriteProxySetting(ProxySetting setting)
        {
            using var file = new FileXml<ProxySetting>(false) { FilePath = FilePath };
            file.Write(setting);
        }
    }
}
