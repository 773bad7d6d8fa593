/*
 * Persisted settings for one recorded stream: the stream's own settings, the last file number used
 * and its record sequences. Each field starts non-null, so a freshly created instance can be read
 * without null checks.
 */
using System.Collections.Generic;

namespace Atom.LibRecord.Models.Persistence
{
    public class StreamConfigurationEntity
    {
        private int _lastFileNumber;
        private StreamEntity _stream = new StreamEntity();
        private List<RecordSequenceEntity> _sequences = new List<RecordSequenceEntity>();

        public StreamEntity Stream
        {
            get => _stream;
            set => _stream = value;
        }

        public int LastFileNumber
        {
            get => _lastFileNumber;
            set => _lastFileNumber = value;
        }

        public List<RecordSequenceEntity> Sequences
        {
            get => _sequences;
            set => _sequences = value;
        }
    }
}
