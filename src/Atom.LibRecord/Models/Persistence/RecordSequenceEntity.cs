/*
 * The serialized state of one recording sequence. It holds the first sequence and file numbers, a
 * first-PCR reference time and an optional last PCR in microseconds. It also keeps lists of
 * rollover file numbers, per-file entries and metadata records.
 */
using System;
using System.Collections.Generic;

namespace Atom.LibRecord.Models.Persistence
{
    public class RecordSequenceEntity
    {
        public RecordSequenceEntity()
        {
        }

        public Guid Id { get; set; }

        public int FirstSequenceNumber { get; set; }

        public int FirstFileNumber { get; set; }

        public DateTime FirstPcrReference { get; set; }

        public long? LastPcrMicroSec { get; set; }

        /// <summary>
        /// Each list starts empty, so a newly built entity can be appended to without a null check.
        /// </summary>
        public List<int> RolloverFiles { get; set; } = new List<int>();

        public List<RecordFileEntity> Files { get; set; } = new List<RecordFileEntity>();

        public List<MetadataEntity> MetadataList { get; set; } = new List<MetadataEntity>();
    }
}
