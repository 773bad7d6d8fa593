using System.IO.Compression;

namespace Atom.Core
{
    public static class FileHelper
    {
        /// <summary>
        /// Extracts one entry of a zip file into a folder (the entry named fileName, or the first
        /// one); gives the extracted file path, or an error message.
        /// </summary>
        public static (string outFile, string errorMsg) UnzipFile(string targetFolder, string zipFile, string fileName)
        {
            try
            {
                using ZipArchive archive = ZipFile.OpenRead(zipFile);
                ZipArchiveEntry entry = FindEntry(archive, fileName);
                if (entry == null)
                    return (string.Empty, $"No file {fileName} in {zipFile}");
                Directory.CreateDirectory(targetFolder);
                string outFile = Path.Combine(targetFolder, Path.GetFileName(string.IsNullOrEmpty(fileName) ? entry.FullName : fileName));
                entry.ExtractToFile(outFile, true);
                return (outFile, string.Empty);
            }
            catch (Exception ex)
            {
                return (string.Empty, $"Unzip of {zipFile} failed: {ex.Message}");
            }
        }

        /// <summary>
        /// The text of the first entry of a zip file, or an error message.
        /// </summary>
        public static (string content, string errorMsg) UnzipFile(string zipFile)
        {
            try
            {
                using ZipArchive archive = ZipFile.OpenRead(zipFile);
                ZipArchiveEntry entry = FindEntry(archive, null);
                if (entry == null)
                    return (string.Empty, $"{zipFile} is empty");
                using var reader = new StreamReader(entry.Open());
                return (reader.ReadToEnd(), string.Empty);
            }
            catch (Exception ex)
            {
                return (string.Empty, $"Unzip of {zipFile} failed: {ex.Message}");
            }
        }

        private static ZipArchiveEntry FindEntry(ZipArchive archive, string fileName)
        {
            return string.IsNullOrEmpty(fileName)
                ? archive.Entries.FirstOrDefault(e => !string.IsNullOrEmpty(e.Name))
                : archive.Entries.FirstOrDefault(e => string.Equals(e.Name, fileName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
