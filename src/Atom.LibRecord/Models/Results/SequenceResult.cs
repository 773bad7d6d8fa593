/*
 * Carries the identifier and time range of a record sequence. LastDateTime is nullable, so a
 * sequence may have a start time but no end time.
 */
using System;

namespace Atom.LibRecord.Models.Results
{
    public class SequenceResult
    {
        private Guid _id;
        private DateTime _firstDateTime;
        private DateTime? _lastDateTime;

        public Guid Id
        {
            get => _id;
            set => _id = value;
        }

        public DateTime FirstDateTime
        {
            get => _firstDateTime;
            set => _firstDateTime = value;
        }

        public DateTime? LastDateTime
        {
            get => _lastDateTime;
            set => _lastDateTime = value;
        }
    }
}
