/*
 * Stores numbered record files and one JSON index under a root folder. Record files are opened,
 * measured and deleted by number. The index is written and read through a backup copy. Saving
 * copies the current index to a ".bak" file before truncating and rewriting it, and then drops the
 * backup. Loading prefers whichever of the index and the backup is longer, so an index cut short
 * during a write is read from the backup instead.
 */
using Atom.LibRecord.Models.Persistence;
using Atom.LibRecord.Storage;
using System.IO;
using System.Text;
using System.Threading.Tasks;

internal sealed partial class FileRecordStore : IRecordStore
{
    private readonly string _rootFolder;

    public FileRecordStore(string rootFolder)
    {
        _rootFolder = rootFolder;
    }

    /// <summary>
    /// Opens the file for reading but shares it for both reading and writing, so another stream can
    /// keep writing the same file meanwhile. It uses a 64 KiB buffer and asynchronous,
    /// sequential-scan hints.
    /// </summary>
    public Stream OpenRecordFileRead(int fileNumber)
    {
        return new FileStream(GetRecordPath(fileNumber), System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite, 65536, 
            FileOptions.Asynchronous | FileOptions.SequentialScan);
    }

    public Stream OpenRecordFileWrite(int fileNumber)
    {
        // CreateNew throws an IOException if the file already exists, so an existing record file
        // is never overwritten through this path.
        return System.IO.File.Open(GetRecordPath(fileNumber), System.IO.FileMode.CreateNew, System.IO.FileAccess.ReadWrite);
    }

    /// <summary>
    /// FileInfo does not check for existence, but reading Length on a missing file throws
    /// FileNotFoundException.
    /// </summary>
    public RecordFileInfo GetFileInfo(int fileNumber)
    {
        var info = new FileInfo(GetRecordPath(fileNumber));
        return new RecordFileInfo { LastModified = info.LastWriteTimeUtc, Length = info.Length };
    }

    /// <summary>
    /// Deleting a number that has no file is a no-op rather than an error.
    /// </summary>
    public void DeleteRecordFile(int fileNumber)
    {
        var path = GetRecordPath(fileNumber);
        if (System.IO.File.Exists(path))
        {
            System.IO.File.Delete(path);
        }
    }

    /// <summary>
    /// The backup is taken before the index is truncated, so a failure part-way through the write
    /// leaves the old content in the ".bak" file for the load method to pick up.
    /// </summary>
    public async Task SaveStreamConfigurationAsync(StreamConfigurationEntity configuration)
    {
        var pathName = Path.Combine(_rootFolder, "index.json");
        var backupPath = pathName + ".bak";

        if (File.Exists(pathName))
        {
            try
            {
                var copy = true;

                if (File.Exists(backupPath))
                {
                    var fileInfoOriginal = new FileInfo(pathName);
                    var fileInfoBackup = new FileInfo(backupPath);

                    // The backup is replaced only when the current index is longer. An equal or
                    // longer backup is kept as it is, because it may be the intact copy from an
                    // earlier interrupted save.
                    if (fileInfoOriginal.Length > fileInfoBackup.Length)
                    {
                        File.Delete(backupPath);
                    }
                    else
                    {
                        copy = false;
                    }
                }

                if (copy)
                {
                    File.Copy(pathName, backupPath);
                }
            }
            catch { }
        }

        var serialized = Newtonsoft.Json.JsonConvert.SerializeObject(configuration);

        // FileMode.Create truncates an existing index, which is why the backup step must come
        // first.
        using var stream = File.Open(pathName, FileMode.Create);
        using var writer = new StreamWriter(stream, Encoding.UTF8);

        await writer.WriteAsync(serialized).ConfigureAwait(false);
        await writer.FlushAsync().ConfigureAwait(false);

        if (File.Exists(backupPath))
        {
            try
            {
                // The new index is fully written once the flush returns, so the backup is dropped
                // whatever its length; a shorter new index must not lose to an older backup.
                File.Delete(backupPath);
            }
            catch { }
        }
    }

    /// <summary>
    /// Returns the deserialized index. If the chosen file holds only whitespace, Newtonsoft returns
    /// null.
    /// </summary>
    public async Task<StreamConfigurationEntity> LoadStreamConfigurationAsync()
    {
        var pathName = Path.Combine(_rootFolder, "index.json");

        var backupPath = pathName + ".bak";

        if (File.Exists(backupPath))
        {
            try
            {
                if (File.Exists(pathName))
                {
                    var fileInfoOriginal = new FileInfo(pathName);
                    var fileInfoBackup = new FileInfo(backupPath);

                    // Example: a save was interrupted, leaving index.json at 0 bytes and
                    // index.json.bak at 2,000 bytes. Since 0 < 2,000, the backup is read. If the
                    // two files are equal in length, the index wins.
                    if (fileInfoOriginal.Length < fileInfoBackup.Length)
                    {
                        pathName = backupPath;
                    }
                }
                else
                {
                    pathName = backupPath;
                }
            }
            catch { }
        }

        // If neither the index nor the backup exists, FileMode.Open throws FileNotFoundException
        // to the caller.
        using var stream = File.Open(pathName, FileMode.Open);
        using var reader = new StreamReader(stream);

        var content = await reader.ReadToEndAsync().ConfigureAwait(false);

        return Newtonsoft.Json.JsonConvert.DeserializeObject<StreamConfigurationEntity>(content);
    }
}
