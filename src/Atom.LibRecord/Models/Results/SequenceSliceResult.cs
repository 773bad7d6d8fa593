/*
 * Describes the record files that make up part of a sequence, and gives access to them while a
 * RecordLock is held. Each SequenceSliceFile pairs a file number with begin and end positions,
 * each given both as a PCR value in microseconds and as a DateTime. SequenceSliceResult holds
 * these files, the sequence number, the lock and the store. Opening a file or reading its info
 * goes to the store by the slice's file number. Dispose releases the lock.
 */
using System;
using System.IO;
using Atom.LibRecord.Models.Internal;
using Atom.LibRecord.Storage;

namespace Atom.LibRecord.Models.Results
{
    public class SequenceSliceFile
    {
        private readonly int _fileNumber;
        private readonly DateTime _begin;
        private readonly long _beginPcrMicroSec;
        private readonly DateTime _end;
        private readonly long _endPcrMicroSec;
        private readonly long _sequenceMicrosecondDuration;

        /// <summary>
        /// The constructor takes each PCR value before its DateTime, which is not the order the
        /// fields are declared in. Callers must pass the arguments in this order.
        /// </summary>
        public SequenceSliceFile(int fileNumber, long beginPcrMicroSec, DateTime begin, long endPcrMicroSec, DateTime end, long microsecondDuration)
        {
            _fileNumber = fileNumber;
            _beginPcrMicroSec = beginPcrMicroSec;
            _begin = begin;
            _endPcrMicroSec = endPcrMicroSec;
            _end = end;
            _sequenceMicrosecondDuration = microsecondDuration;
        }

        public int FileNumber => _fileNumber;
        public DateTime Begin => _begin;

        public long BeginPcrMicroSec => _beginPcrMicroSec;

        public DateTime End => _end;

        public long EndPcrMicroSec => _endPcrMicroSec;

        /// <summary>
        /// Set from the constructor's microsecondDuration argument. It is not computed from the
        /// begin and end values.
        /// </summary>
        public long MicrosecondDuration => _sequenceMicrosecondDuration;
    }

    public sealed class SequenceSliceResult : IDisposable
    {
        private readonly RecordLock _recordLock;
        private readonly IRecordStore _recordStore;
        private readonly SequenceSliceFile[] _recordFiles;
        private readonly int _sequenceNumber;

        public SequenceSliceResult(RecordLock recordLock, IRecordStore recordStore, SequenceSliceFile[] recordFiles, int sequenceNumber)
        {
            _recordFiles = recordFiles;
            _sequenceNumber = sequenceNumber;
            _recordLock = recordLock;
            _recordStore = recordStore;
        }

        /// <summary>
        /// The returned stream belongs to the caller. Disposing this result releases only the lock
        /// and leaves open streams untouched.
        /// </summary>
        public Stream OpenFile(SequenceSliceFile file)
        {
            return _recordStore.OpenRecordFileRead(file.FileNumber);
        }

        public RecordFileInfo GetFileInfo(SequenceSliceFile file)
        {
            return _recordStore.GetFileInfo(file.FileNumber);
        }

        public SequenceSliceFile[] RecordFiles => _recordFiles;
        public int SequenceNumber => _sequenceNumber;

        /// <summary>
        /// Only the lock is released here; the store and file array are left untouched.
        /// </summary>
        public void Dispose()
        {
            _recordLock.Dispose();
        }
    }
}
