/*
 * Holds a record file's length in bytes and its last-modified time, as reported by the record
 * store.
 */
using System;

namespace Atom.LibRecord.Storage
{
    public class RecordFileInfo
    {
        private long _length;
        private DateTime _lastModified;

        public long Length
        {
            get => _length;
            set => _length = value;
        }

        public DateTime LastModified
        {
            get => _lastModified;
            set => _lastModified = value;
        }
    }
}
