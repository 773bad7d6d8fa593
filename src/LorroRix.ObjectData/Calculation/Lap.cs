/*
 * Holds one timed lap of a car in a session as an editable record that raises change notifications
 * and can be serialized with protobuf-net or DataContractSerializer. The abstract Lap keeps its
 * persisted values in private fields with fixed Order numbers. It exposes them through setters
 * that refuse writes while the object is read-only and then raise a property-changed notification.
 * The lap kind lives in a protected field that only subclass constructors and deserialization
 * fill. LapCompleted fixes that kind to Completed and builds its copy by writing each property
 * onto a fresh instance between BeginUpdate and EndUpdate.
 */
using Atom.Core.Editors;
using Atom.Mvp;
using LorroRix.ObjectData.Types;
using ProtoBuf;
using System;
using System.Runtime.Serialization;

namespace LorroRix.ObjectData.Calculation
{
    /// <summary>
    /// Abstract base for lap records. Each subclass needs a ProtoInclude and a KnownType entry.
    /// ProtoInclude tags 100 to 102 must not clash with member Orders 1 to 16, and must never be
    /// reused for another type.
    /// </summary>
    [DataContract, ProtoInclude(100, typeof(LapReal)), ProtoInclude(101, typeof(LapCompleted)), ProtoInclude(102, typeof(LapExtrapolated)),
        KnownType(typeof(LapReal)), KnownType(typeof(LapCompleted)), KnownType(typeof(LapExtrapolated))]
    public abstract class Lap : ReadOnlyViewModelBase, ICloneable, ITimeObject
    {
        /// <summary>
        /// Protected so subclass constructors can set the kind. No public setter exists, so only
        /// constructors and deserialization change it.
        /// </summary>
        [DataMember(Order = 1)]
        protected ELapType _lapType;

        /// <summary>
        /// Order numbers also serve as protobuf-net field tags, so each must stay unique and
        /// unchanged. Changing one makes data serialized earlier load into the wrong field.
        /// </summary>
        [DataMember(Order = 2)]
        private long _sessionId;

        [DataMember(Order = 3)]
        private int _lapNumber;

        [DataMember(Order = 4)]
        private long _carId;

        /// <summary>
        /// Nullable, so a lap can be stored without a driver id, and DrvId passes null through
        /// unchanged.
        /// </summary>
        [DataMember(Order = 5)]
        private long? _drvId;

        [DataMember(Order = 6)]
        private double _laptime;

        [DataMember(Order = 7)]
        private long _passingTime;

        [DataMember(Order = 8)]
        private double _raceTime;

        [DataMember(Order = 9)]
        private int _nbPitstop;

        [DataMember(Order = 10)]
        private bool _isCurrentRunningLap;

        [DataMember(Order = 11)]
        private bool _isSpecialLap;

        [DataMember(Order = 12)]
        private bool _isUsed;

        [DataMember(Order = 13)]
        private bool _isRetired;

        [DataMember(Order = 14)]
        private int _isRetiredLapNumber;

        /// <summary>
        /// Ignored by both protobuf-net and DataContract serialization. After a round trip, LapId
        /// and ReceivedTime are 0.
        /// </summary>
        [ProtoIgnore, IgnoreDataMember]
        private long _lapId;

        [ProtoIgnore, IgnoreDataMember]
        private long _receivedTime;

        /// <summary>
        /// Orders 15 and 16 come after the two ignored fields in the source, but only the Order
        /// value decides the serialized position. A new persisted field would take 17, well below
        /// the ProtoInclude tags.
        /// </summary>
        [DataMember(Order = 15)]
        private int _tyreLapCount;

        [DataMember(Order = 16)]
        private string _comment;

        /// <summary>
        /// Leaves _lapType at its default, and each concrete subclass constructor sets the kind.
        /// DataContractSerializer creates objects without running any constructor, so a lap read
        /// that way takes its kind only from the Order 1 value in the data.
        /// </summary>
        public Lap()
        {
        }

        public long LapId
        {
            get { return _lapId; }
            set
            {
                // The read-only check comes before the write, so a locked lap throws with the
                // field unchanged and no notification sent. Every setter below follows this same
                // pattern.
                if (IsReadOnly)
                    throw GetNoEditableException();

                _lapId = value;
                // nameof keeps the notified name in step with the property if the property is
                // renamed.
                OnPropertyChanged(nameof(LapId));
            }
        }

        /// <summary>
        /// Like every setter here, this one makes no range check, so zero or negative lap numbers
        /// are stored as given.
        /// </summary>
        public int LapNumber
        {
            get { return _lapNumber; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _lapNumber = value;
                OnPropertyChanged(nameof(LapNumber));
            }
        }

        public long CarId
        {
            get { return _carId; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _carId = value;
                OnPropertyChanged(nameof(CarId));
            }
        }

        public long? DrvId
        {
            get { return _drvId; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _drvId = value;
                OnPropertyChanged(nameof(DrvId));
            }
        }

        public double Laptime
        {
            get { return _laptime; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _laptime = value;
                OnPropertyChanged(nameof(Laptime));
            }
        }

        public long PassingTime
        {
            get { return _passingTime; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _passingTime = value;
                OnPropertyChanged(nameof(PassingTime));
            }
        }

        public double RaceTime
        {
            get { return _raceTime; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _raceTime = value;
                OnPropertyChanged(nameof(RaceTime));
            }
        }

        public long SessionId
        {
            get { return _sessionId; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _sessionId = value;
                OnPropertyChanged(nameof(SessionId));
            }
        }

        /// <summary>
        /// Read-only. The lap's kind comes from the concrete class, for example Completed for
        /// LapCompleted.
        /// </summary>
        public ELapType LapType
        {
            get { return _lapType; }
        }

        public int NbPitstop
        {
            get { return _nbPitstop; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _nbPitstop = value;
                OnPropertyChanged(nameof(NbPitstop));
            }
        }

        public bool IsCurrentRunningLap
        {
            get { return _isCurrentRunningLap; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _isCurrentRunningLap = value;
                OnPropertyChanged(nameof(IsCurrentRunningLap));
            }
        }

        public bool IsSpecialLap
        {
            get { return _isSpecialLap; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _isSpecialLap = value;
                OnPropertyChanged(nameof(IsSpecialLap));
            }
        }

        public bool IsUsed
        {
            get { return _isUsed; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _isUsed = value;
                OnPropertyChanged(nameof(IsUsed));
            }
        }

        public bool IsRetired
        {
            get { return _isRetired; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _isRetired = value;
                OnPropertyChanged(nameof(IsRetired));
            }
        }

        public int IsRetiredLapNumber
        {
            get { return _isRetiredLapNumber; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _isRetiredLapNumber = value;
                OnPropertyChanged(nameof(IsRetiredLapNumber));
            }
        }

        public int TyreLapCount
        {
            get { return _tyreLapCount; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _tyreLapCount = value;
                OnPropertyChanged(nameof(TyreLapCount));
            }
        }

        /// <summary>
        /// These three sequences are never serialized, so a deserialized lap has them null until
        /// they are assigned.
        /// </summary>
        [IgnoreDataMember]
        public System.Collections.Generic.IEnumerable<InterTime> InterTimes { get; set; }

        [IgnoreDataMember]
        public System.Collections.Generic.IEnumerable<InterTime> LoopTimes { get; set; }

        [IgnoreDataMember]
        public System.Collections.Generic.IEnumerable<InterTime> XtraSectionTimes { get; set; }

        public long ReceivedTime
        {
            get { return _receivedTime; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _receivedTime = value;
                OnPropertyChanged(nameof(ReceivedTime));
            }
        }

        /// <summary>
        /// Comment is the only reference-typed persisted field, and null is accepted and stored as
        /// is.
        /// </summary>
        public string Comment
        {
            get { return _comment; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _comment = value;
                OnPropertyChanged(nameof(Comment));
            }
        }

        /// <summary>
        /// The base returns null rather than a copy. LapCompleted overrides this with a
        /// property-by-property copy, and a subclass that does not override it clones to null.
        /// </summary>
        public override object Clone()
        {
            return null;
        }
    }

    /// <summary>
    /// Lap of kind Completed. The kind is set in the constructor, so a parameterless construction
    /// is enough to fix it.
    /// </summary>
    [DataContract]
    public class LapCompleted : Lap
    {
        public LapCompleted()
        {
            // Set directly on the protected field because LapType exposes only a getter.
            _lapType = ELapType.Completed;
        }

        /// <summary>
        /// Copies through the public setters. LapType comes from the new instance's constructor,
        /// not from this one. LapId and ReceivedTime are copied even though serialization drops
        /// them. InterTimes, LoopTimes and XtraSectionTimes are not copied, so the clone's are
        /// null.
        /// </summary>
        public override object Clone()
        {
            // A fresh instance is filled rather than copied field by field, so each value passes
            // through the public setters, with their IsReadOnly checks and notifications, on the
            // new object.
            LapCompleted lap = new LapCompleted();
            // Keep every assignment between BeginUpdate and EndUpdate, and add new persisted
            // properties here too, or clones lose them.
            lap.BeginUpdate();
            lap.LapId = this.LapId;
            lap.CarId = this.CarId;
            lap.DrvId = this.DrvId;
            lap.LapNumber = this.LapNumber;
            lap.Laptime = this.Laptime;
            lap.PassingTime = this.PassingTime;
            lap.RaceTime = this.RaceTime;
            lap.SessionId = this.SessionId;
            lap.NbPitstop = this.NbPitstop;
            lap.IsCurrentRunningLap = this.IsCurrentRunningLap;
            lap.IsSpecialLap = this.IsSpecialLap;
            lap.IsUsed = this.IsUsed;
            lap.IsRetired = this.IsRetired;
            lap.IsRetiredLapNumber = this.IsRetiredLapNumber;
            lap.ReceivedTime = this.ReceivedTime;
            lap.TyreLapCount = this.TyreLapCount;
            // The string reference is shared with the source, which is harmless because strings
            // are immutable.
            lap.Comment = this.Comment;
            lap.EndUpdate();
            // Returned as object to match the Clone signature, so callers cast it back to
            // LapCompleted or Lap.
            return lap;
        }
    }
}
