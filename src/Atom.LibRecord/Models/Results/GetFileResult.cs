/*
 * Gives access to one record file while holding a RecordLock. Opening the file and reading its
 * info are passed through to the record store by file number. Disposing the result releases only
 * the lock.
 */
using System;
using System.IO;
using Atom.LibRecord.Models.Internal;
using Atom.LibRecord.Storage;

namespace Atom.LibRecord.Models.Results
{
    public sealed class GetFileResult : IDisposable
    {
        private readonly RecordLock _recordLock;
        private readonly IRecordStore _recordStore;
        private readonly int _fileNumber;

        public GetFileResult(RecordLock recordLock, IRecordStore recordStore, int fileNumber)
        {
            _recordLock = recordLock;
            _recordStore = recordStore;
            _fileNumber = fileNumber;
        }

        /// <summary>
        /// Each call opens a new stream, which the caller must dispose; it is not closed by Dispose
        /// here.
        /// </summary>
        public Stream OpenFile()
        {
            return _recordStore.OpenRecordFileRead(_fileNumber);
        }

        public RecordFileInfo GetFileInfo()
        {
            return _recordStore.GetFileInfo(_fileNumber);
        }

        public void Dispose()
        {
            _recordLock.Dispose();
        }
    }
}
