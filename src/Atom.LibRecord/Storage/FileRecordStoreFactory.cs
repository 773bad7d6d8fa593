/*
 * Maps stream identifiers to folders beneath one root record folder. Each stream's files live in a
 * subfolder named after its Guid. GetStorage creates that subfolder as needed, GetAllStreams lists
 * the Guid-named subfolders, and DeleteStream removes one.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Atom.LibRecord.Storage
{
    public class FileRecordStoreFactory : IRecordStoreFactory
    {
        private readonly string _recordFolder;

        public FileRecordStoreFactory(string recordFolder)
        {
            _recordFolder = recordFolder;
        }

        public IRecordStore GetStorage(Guid streamIdentifier)
        {
            // Builds the path from the Guid's default string form, so the folder name matches the
            // names that GetAllStreams parses back.
            string fullStreamFolderPath = Path.Combine(_recordFolder, streamIdentifier.ToString());
            // CreateDirectory does nothing if the folder already exists, so calling GetStorage
            // again for the same stream is harmless.
            Directory.CreateDirectory(fullStreamFolderPath);
            return new FileRecordStore(fullStreamFolderPath);
        }

        public Guid[] GetAllStreams()
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(_recordFolder);
            List<Guid> guids = new List<Guid>();
            foreach (DirectoryInfo directory in directoryInfo.GetDirectories())
            {
                Guid guid;
                // Subfolders whose names do not parse as a Guid are skipped rather than reported
                // as errors.
                if (Guid.TryParse(directory.Name, out guid))
                {
                    guids.Add(guid);
                }
            }

            return guids.ToArray();
        }

        public void DeleteStream(Guid streamId)
        {
            // Deletes recursively, so all record files go with the folder; Directory.Delete throws
            // if the folder does not exist.
            Directory.Delete(Path.Combine(_recordFolder, streamId.ToString()), true);
        }
    }
}
