/*
 * An immutable time window over a sequence, with an optional metadata id and an expiration.
 * Disposing the lock hands it back to the owner-supplied callback, which does whatever release the
 * owner needs.
 */
using System;

namespace Atom.LibRecord.Models.Internal
{
    public sealed class RecordLock : IDisposable
    {
        private readonly Action<RecordLock> _onDispose;

        public RecordLock(Guid sequenceId, Guid? metadataId, DateTime begin, DateTime end, DateTime expiration, Action<RecordLock> onDispose)
        {
            SequenceId = sequenceId;
            MetadataId = metadataId;
            Begin = begin;
            End = end;
            Expiration = expiration;
            _onDispose = onDispose;
        }

        public Guid SequenceId { get; }

        public Guid? MetadataId { get; }

        public DateTime Begin { get; }

        public DateTime End { get; }

        public DateTime Expiration { get; }

        /// <summary>
        /// Each call invokes the callback again. Nothing here stops a second Dispose from running
        /// it twice.
        /// </summary>
        public void Dispose()
        {
            _onDispose(this);
        }
    }
}
