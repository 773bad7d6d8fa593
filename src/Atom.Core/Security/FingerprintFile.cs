using System.Security.Cryptography;
using System.Text;

namespace Atom.Core.Security
{
    /// <summary>
    /// File identifying this machine, sent to the vendor to ask for a fingerprint licence. It
    /// grants nothing by itself.
    /// </summary>
    public static class FingerprintFile
    {
        public static string GetFilePath() => PathTools.GetApplicationDataPath("fingerprint.txt");

        /// <summary>
        /// Writes the hash of the machine, user and system names (and the application id).
        /// </summary>
        public static void CreateFingerprint()
        {
            string path = GetFilePath();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string identity = Environment.MachineName + "|" + Environment.UserName + "|" + Environment.OSVersion + "|" + AtomSecurity.AppId;
            File.WriteAllText(path, Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(identity))));
        }
    }
}
