using Atom.LibRecord.Utils;
using System.IO;

/// <summary>
/// Record files lie in the stream folder, named by their number (00000000042.ts).
/// </summary>
internal sealed partial class FileRecordStore
{
    private string GetRecordPath(int fileNumber) => Path.Combine(_rootFolder, fileNumber.FileNumberToFileName());
}
