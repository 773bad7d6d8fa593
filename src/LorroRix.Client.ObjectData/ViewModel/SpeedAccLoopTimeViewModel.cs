using Atom.Core;
using Atom.Mvp.Wpf;
using LorroRix.StaticData;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;

using System;
using System.ComponentModel.DataAnnotations;


namespace LorroRix.Client.ObjectData.ViewModel
{
    /// <summary>
    /// Loop state lives in one private nullable field per location. A new instance therefore starts
    /// with every loop unset (null), and every Seconds property also reads null.
    /// </summary>
    public class SpeedAccLoopTimeViewModel : ViewModelBase, IObjectWithContext
    {
        /// <summary>
        /// Leaves SessionId, CarId and LapNumber at zero and all loops null. Code that uses this
        /// constructor must set the identifiers itself.
        /// </summary>
        public SpeedAccLoopTimeViewModel() { }

        /// <summary>
        /// Sets only the lap's identity. Loop values are not taken here; they arrive later through
        /// SetLoopTime.
        /// </summary>
        public SpeedAccLoopTimeViewModel(long sessionId, long carId, int lapNumber)
        {
            // The assignments sit between BeginUpdate and EndUpdate from ViewModelBase. Keep any
            // added setup inside the pair and keep the pair balanced, so that no early exit leaves
            // EndUpdate uncalled.
            BeginUpdate();
            CarId = carId;
            LapNumber = lapNumber;
            // These three are auto-properties, so assigning them raises no change notice from this
            // class. A view bound to them sees later changes only if some caller passes the name
            // to NotifyPropertyChanged.
            SessionId = sessionId;
            EndUpdate();
        }

        #region IObjectWithContext

        /// <summary>
        /// AutoGenerateField = false keeps these identifiers out of fields or columns that a UI
        /// builds automatically from DisplayAttribute metadata, while explicit bindings to them
        /// still work.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public long SessionId { get; set; }

        [Display(AutoGenerateField = false)]
        public int LapNumber { get; set; }

        [Display(AutoGenerateField = false)]
        public long CarId { get; set; }

        #endregion

        // Display order

        #region A18-2

        /// <summary>
        /// Loop time in location A18-2
        /// </summary>
        [Display(ShortName = "A18_2", Description = "Loop time in location A18-2")]
        public TimeSpan? A18_2
        {
            // Returns the backing field as it is. Null means no time has been set for this
            // location since the instance was created or since the last ResetLoops.
            get => _a18_2;
            set
            {
                // TimeSpan? comparison is lifted: null against null counts as equal, and null
                // against a value counts as different. Clearing a loop that is already empty, or
                // sending the same time again, therefore raises no notification.
                if (_a18_2 != value)
                {
                    _a18_2 = value;
                    // The notice for the TimeSpan property goes first, then the notice for its
                    // computed twin. Both names come from nameof, so renaming a property keeps
                    // them in step.
                    OnPropertyChanged(nameof(A18_2));
                    // A18_2Seconds has no field or setter; it is computed as A18_2?.TotalSeconds,
                    // so this notice is the only way its bindings learn of a change. For example,
                    // a value of 1 minute 2.5 seconds reads 62.5, and null reads null. Without
                    // this line the seconds view would go stale.
                    OnPropertyChanged(nameof(A18_2Seconds));
                }
            }
        }
        /// <summary>
        /// Only the setter above writes this field, which keeps the store-then-notify order in one
        /// place for this location.
        /// </summary>
        private TimeSpan? _a18_2;

        #endregion

        #region A18-3

        /// <summary>
        /// Loop time in location A18-3
        /// </summary>
        [Display(ShortName = "A18_3", Description = "Loop time in location A18-3")]
        public TimeSpan? A18_3
        {
            get => _a18_3;
            set
            {
                // Same change check as A18_2: only a real change, including a change from a value
                // to null or back, gets past it.
                if (_a18_3 != value)
                {
                    _a18_3 = value;
                    OnPropertyChanged(nameof(A18_3));
                    // Every loop setter needs a matching Seconds notice like this one. A new
                    // location added without it would have a seconds value that never refreshes in
                    // bound views.
                    OnPropertyChanged(nameof(A18_3Seconds));
                }
            }
        }
        private TimeSpan? _a18_3;

        #endregion

        #region S6-1

        /// <summary>
        /// Loop time in location S6-1
        /// </summary>
        [Display(ShortName = "S6_1", Description = "Loop time in location S6-1")]
        public TimeSpan? S6_1
        {
            get => _s6_1;
            set
            {
                // If SetLoopTime applies the same record twice, the second call stops at this
                // check and no notices are raised.
                if (_s6_1 != value)
                {
                    _s6_1 = value;
                    OnPropertyChanged(nameof(S6_1));
                    OnPropertyChanged(nameof(S6_1Seconds));
                }
            }
        }
        private TimeSpan? _s6_1;

        #endregion

        #region S6-2

        /// <summary>
        /// Loop time in location S6-2
        /// </summary>
        [Display(ShortName = "S6_2", Description = "Loop time in location S6-2")]
        public TimeSpan? S6_2
        {
            get => _s6_2;
            set
            {
                if (_s6_2 != value)
                {
                    _s6_2 = value;
                    OnPropertyChanged(nameof(S6_2));
                    OnPropertyChanged(nameof(S6_2Seconds));
                }
            }
        }
        private TimeSpan? _s6_2;

        #endregion

        #region A6-1

        /// <summary>
        /// Loop time in location A6-1
        /// </summary>
        [Display(ShortName = "A6_1", Description = "Loop time in location A6-1")]
        public TimeSpan? A6_1
        {
            get => _a6_1;
            set
            {
                // No range is enforced here or in any other loop setter, so a zero or negative
                // TimeSpan is stored and announced like any other value.
                if (_a6_1 != value)
                {
                    _a6_1 = value;
                    OnPropertyChanged(nameof(A6_1));
                    OnPropertyChanged(nameof(A6_1Seconds));
                }
            }
        }
        private TimeSpan? _a6_1;

        #endregion

        #region A6-2

        /// <summary>
        /// Loop time in location A6-2
        /// </summary>
        [Display(ShortName = "A6_2", Description = "Loop time in location A6-2")]
        public TimeSpan? A6_2
        {
            get => _a6_2;
            set
            {
                if (_a6_2 != value)
                {
                    _a6_2 = value;
                    OnPropertyChanged(nameof(A6_2));
                    OnPropertyChanged(nameof(A6_2Seconds));
                }
            }
        }
        private TimeSpan? _a6_2;

        #endregion

        #region A6-3

        /// <summary>
        /// Loop time in location A6-3
        /// </summary>
        [Display(ShortName = "A6_3", Description = "Loop time in location A6-3")]
        public TimeSpan? A6_3
        {
            get => _a6_3;
            set
            {
                if (_a6_3 != value)
                {
                    _a6_3 = value;
                    OnPropertyChanged(nameof(A6_3));
                    OnPropertyChanged(nameof(A6_3Seconds));
                }
            }
        }
        private TimeSpan? _a6_3;

        #endregion

        #region S7-1

        /// <summary>
        /// Loop time in location S7-1
        /// </summary>
        [Display(ShortName = "S7_1", Description = "Loop time in location S7-1")]
        public TimeSpan? S7_1
        {
            get => _s7_1;
            set
            {
                // This class writes the loop from SetLoopTime and ResetLoops. The setter is also
                // public, so bindings or other code can write it under the same notification
                // rules.
                if (_s7_1 != value)
                {
                    _s7_1 = value;
                    OnPropertyChanged(nameof(S7_1));
                    OnPropertyChanged(nameof(S7_1Seconds));
                }
            }
        }
        private TimeSpan? _s7_1;

        #endregion

        #region S7-2

        /// <summary>
        /// Loop time in location S7-2
        /// </summary>
        [Display(ShortName = "S7_2", Description = "Loop time in location S7-2")]
        public TimeSpan? S7_2
        {
            get => _s7_2;
            set
            {
                // Nullable equality compares the whole duration, so two times that differ only in
                // the smallest tick still count as a change.
                if (_s7_2 != value)
                {
                    _s7_2 = value;
                    OnPropertyChanged(nameof(S7_2));
                    OnPropertyChanged(nameof(S7_2Seconds));
                }
            }
        }
        private TimeSpan? _s7_2;

        #endregion

        #region A7-1

        /// <summary>
        /// Loop time in location A7-1
        /// </summary>
        [Display(ShortName = "A7_1", Description = "Loop time in location A7-1")]
        public TimeSpan? A7_1
        {
            get => _a7_1;
            set
            {
                if (_a7_1 != value)
                {
                    _a7_1 = value;
                    OnPropertyChanged(nameof(A7_1));
                    OnPropertyChanged(nameof(A7_1Seconds));
                }
            }
        }
        private TimeSpan? _a7_1;

        #endregion

        #region A7-2

        /// <summary>
        /// Loop time in location A7-2
        /// </summary>
        [Display(ShortName = "A7_2", Description = "Loop time in location A7-2")]
        public TimeSpan? A7_2
        {
            get => _a7_2;
            set
            {
                if (_a7_2 != value)
                {
                    _a7_2 = value;
                    OnPropertyChanged(nameof(A7_2));
                    OnPropertyChanged(nameof(A7_2Seconds));
                }
            }
        }
        private TimeSpan? _a7_2;

        #endregion

        #region A7-3

        /// <summary>
        /// Loop time in location A7-3
        /// </summary>
        [Display(ShortName = "A7_3", Description = "Loop time in location A7-3")]
        public TimeSpan? A7_3
        {
            get => _a7_3;
            set
            {
                if (_a7_3 != value)
                {
                    _a7_3 = value;
                    OnPropertyChanged(nameof(A7_3));
                    OnPropertyChanged(nameof(A7_3Seconds));
                }
            }
        }
        private TimeSpan? _a7_3;

        #endregion

        #region S8-1

        /// <summary>
        /// Loop time in location S8-1
        /// </summary>
        [Display(ShortName = "S8_1", Description = "Loop time in location S8-1")]
        public TimeSpan? S8_1
        {
            get => _s8_1;
            set
            {
                if (_s8_1 != value)
                {
                    _s8_1 = value;
                    OnPropertyChanged(nameof(S8_1));
                    OnPropertyChanged(nameof(S8_1Seconds));
                }
            }
        }
        private TimeSpan? _s8_1;

        #endregion

        #region S8-2

        /// <summary>
        /// Loop time in location S8-2
        /// </summary>
        [Display(ShortName = "S8_2", Description = "Loop time in location S8-2")]
        public TimeSpan? S8_2
        {
            get => _s8_2;
            set
            {
                // Assigning the same non-null duration that is already stored leaves the field and
                // the notices untouched.
                if (_s8_2 != value)
                {
                    _s8_2 = value;
                    OnPropertyChanged(nameof(S8_2));
                    OnPropertyChanged(nameof(S8_2Seconds));
                }
            }
        }
        private TimeSpan? _s8_2;

        #endregion

        #region A8-1

        /// <summary>
        /// Loop time in location A8-1
        /// </summary>
        [Display(ShortName = "A8_1", Description = "Loop time in location A8-1")]
        public TimeSpan? A8_1
        {
            get => _a8_1;
            set
            {
                if (_a8_1 != value)
                {
                    _a8_1 = value;
                    OnPropertyChanged(nameof(A8_1));
                    OnPropertyChanged(nameof(A8_1Seconds));
                }
            }
        }
        private TimeSpan? _a8_1;

        #endregion

        #region A8-2

        /// <summary>
        /// Loop time in location A8-2
        /// </summary>
        [Display(ShortName = "A8_2", Description = "Loop time in location A8-2")]
        public TimeSpan? A8_2
        {
            get => _a8_2;
            set
            {
                if (_a8_2 != value)
                {
                    _a8_2 = value;
                    OnPropertyChanged(nameof(A8_2));
                    OnPropertyChanged(nameof(A8_2Seconds));
                }
            }
        }
        private TimeSpan? _a8_2;

        #endregion

        #region A8-3

        /// <summary>
        /// Loop time in location A8-3
        /// </summary>
        [Display(ShortName = "A8_3", Description = "Loop time in location A8-3")]
        public TimeSpan? A8_3
        {
            get => _a8_3;
            set
            {
                if (_a8_3 != value)
                {
                    _a8_3 = value;
                    OnPropertyChanged(nameof(A8_3));
                    OnPropertyChanged(nameof(A8_3Seconds));
                }
            }
        }
        private TimeSpan? _a8_3;

        #endregion

        #region S9-1

        /// <summary>
        /// Loop time in location S9-1
        /// </summary>
        [Display(ShortName = "S9_1", Description = "Loop time in location S9-1")]
        public TimeSpan? S9_1
        {
            get => _s9_1;
            set
            {
                if (_s9_1 != value)
                {
                    _s9_1 = value;
                    OnPropertyChanged(nameof(S9_1));
                    OnPropertyChanged(nameof(S9_1Seconds));
                }
            }
        }
        private TimeSpan? _s9_1;

        #endregion

        #region S9-2

        /// <summary>
        /// Loop time in location S9-2
        /// </summary>
        [Display(ShortName = "S9_2", Description = "Loop time in location S9-2")]
        public TimeSpan? S9_2
        {
            get => _s9_2;
            set
            {
                if (_s9_2 != value)
                {
                    _s9_2 = value;
                    OnPropertyChanged(nameof(S9_2));
                    OnPropertyChanged(nameof(S9_2Seconds));
                }
            }
        }
        private TimeSpan? _s9_2;

        #endregion

        #region A11-1

        /// <summary>
        /// Loop time in location A11-1
        /// </summary>
        [Display(ShortName = "A11_1", Description = "Loop time in location A11-1")]
        public TimeSpan? A11_1
        {
            get => _a11_1;
            set
            {
                // Same store-then-notify pattern as every other location. A different order here
                // would let a handler read the old value during the notice.
                if (_a11_1 != value)
                {
                    _a11_1 = value;
                    OnPropertyChanged(nameof(A11_1));
                    OnPropertyChanged(nameof(A11_1Seconds));
                }
            }
        }
        private TimeSpan? _a11_1;

        #endregion

        #region A11-2

        /// <summary>
        /// Loop time in location A11-2
        /// </summary>
        [Display(ShortName = "A11_2", Description = "Loop time in location A11-2")]
        public TimeSpan? A11_2
        {
            get => _a11_2;
            set
            {
                if (_a11_2 != value)
                {
                    _a11_2 = value;
                    OnPropertyChanged(nameof(A11_2));
                    OnPropertyChanged(nameof(A11_2Seconds));
                }
            }
        }
        private TimeSpan? _a11_2;

        #endregion

        #region A11-3

        /// <summary>
        /// Loop time in location A11-3
        /// </summary>
        [Display(ShortName = "A11_3", Description = "Loop time in location A11-3")]
        public TimeSpan? A11_3
        {
            get => _a11_3;
            set
            {
                if (_a11_3 != value)
                {
                    _a11_3 = value;
                    OnPropertyChanged(nameof(A11_3));
                    OnPropertyChanged(nameof(A11_3Seconds));
                }
            }
        }
        private TimeSpan? _a11_3;

        #endregion

        #region A18-1

        /// <summary>
        /// Loop time in location A18-1
        /// </summary>
        [Display(ShortName = "A18_1", Description = "Loop time in location A18-1")]
        public TimeSpan? A18_1
        {
            get => _a18_1;
            set
            {
                if (_a18_1 != value)
                {
                    // A18_1 is declared, reset, routed and read last of all the locations, after
                    // A11_3, even though its name sits next to A18_2 and A18_3. Every list in the
                    // file follows this same declaration order.
                    _a18_1 = value;
                    OnPropertyChanged(nameof(A18_1));
                    OnPropertyChanged(nameof(A18_1Seconds));
                }
            }
        }
        /// <summary>
        /// Backing field for A18_1; it is written only by the setter above.
        /// </summary>
        private TimeSpan? _a18_1;

        #endregion

        // Convenient TimeSpans in seconds

        #region A18-2

        /// <summary>
        /// Loop time in location A18-2
        /// </summary>
        [Display(ShortName = "A18_2", Description = "Loop time in location A18-2")]
        public double? A18_2Seconds => A18_2?.TotalSeconds;

        #endregion

        #region A18-3

        /// <summary>
        /// Loop time in location A18-3
        /// </summary>
        [Display(ShortName = "A18_3", Description = "Loop time in location A18-3")]
        public double? A18_3Seconds => A18_3?.TotalSeconds;

        #endregion

        #region S6-1

        /// <summary>
        /// Loop time in location S6-1
        /// </summary>
        [Display(ShortName = "S6_1", Description = "Loop time in location S6-1")]
        public double? S6_1Seconds => S6_1?.TotalSeconds;

        #endregion

        #region S6-2

        /// <summary>
        /// Loop time in location S6-2
        /// </summary>
        [Display(ShortName = "S6_2", Description = "Loop time in location S6-2")]
        public double? S6_2Seconds => S6_2?.TotalSeconds;

        #endregion

        #region A6-1

        /// <summary>
        /// Loop time in location A6-1
        /// </summary>
        [Display(ShortName = "A6_1", Description = "Loop time in location A6-1")]
        public double? A6_1Seconds => A6_1?.TotalSeconds;

        #endregion

        #region A6-2

        /// <summary>
        /// Loop time in location A6-2
        /// </summary>
        [Display(ShortName = "A6_2", Description = "Loop time in location A6-2")]
        public double? A6_2Seconds => A6_2?.TotalSeconds;

        #endregion

        #region A6-3

        /// <summary>
        /// Loop time in location A6-3
        /// </summary>
        [Display(ShortName = "A6_3", Description = "Loop time in location A6-3")]
        public double? A6_3Seconds => A6_3?.TotalSeconds;

        #endregion

        #region S7-1

        /// <summary>
        /// Loop time in location S7-1
        /// </summary>
        [Display(ShortName = "S7_1", Description = "Loop time in location S7-1")]
        public double? S7_1Seconds => S7_1?.TotalSeconds;

        #endregion

        #region S7-2

        /// <summary>
        /// Loop time in location S7-2
        /// </summary>
        [Display(ShortName = "S7_2", Description = "Loop time in location S7-2")]
        public double? S7_2Seconds => S7_2?.TotalSeconds;

        #endregion

        #region A7-1

        /// <summary>
        /// Loop time in location A7-1
        /// </summary>
        [Display(ShortName = "A7_1", Description = "Loop time in location A7-1")]
        public double? A7_1Seconds => A7_1?.TotalSeconds;

        #endregion

        #region A7-2

        /// <summary>
        /// Loop time in location A7-2
        /// </summary>
        [Display(ShortName = "A7_2", Description = "Loop time in location A7-2")]
        public double? A7_2Seconds => A7_2?.TotalSeconds;

        #endregion

        #region A7-3

        /// <summary>
        /// Loop time in location A7-3
        /// </summary>
        [Display(ShortName = "A7_3", Description = "Loop time in location A7-3")]
        public double? A7_3Seconds => A7_3?.TotalSeconds;

        #endregion

        #region S8-1

        /// <summary>
        /// Loop time in location S8-1
        /// </summary>
        [Display(ShortName = "S8_1", Description = "Loop time in location S8-1")]
        public double? S8_1Seconds => S8_1?.TotalSeconds;

        #endregion

        #region S8-2

        /// <summary>
        /// Loop time in location S8-2
        /// </summary>
        [Display(ShortName = "S8_2", Description = "Loop time in location S8-2")]
        public double? S8_2Seconds => S8_2?.TotalSeconds;

        #endregion

        #region A8-1

        /// <summary>
        /// Loop time in location A8-1
        /// </summary>
        [Display(ShortName = "A8_1", Description = "Loop time in location A8-1")]
        public double? A8_1Seconds => A8_1?.TotalSeconds;

        #endregion

        #region A8-2

        /// <summary>
        /// Loop time in location A8-2
        /// </summary>
        [Display(ShortName = "A8_2", Description = "Loop time in location A8-2")]
        public double? A8_2Seconds => A8_2?.TotalSeconds;

        #endregion

        #region A8-3

        /// <summary>
        /// Loop time in location A8-3
        /// </summary>
        [Display(ShortName = "A8_3", Description = "Loop time in location A8-3")]
        public double? A8_3Seconds => A8_3?.TotalSeconds;

        #endregion

        #region S9-1

        /// <summary>
        /// Loop time in location S9-1
        /// </summary>
        [Display(ShortName = "S9_1", Description = "Loop time in location S9-1")]
        public double? S9_1Seconds => S9_1?.TotalSeconds;

        #endregion

        #region S9-2

        /// <summary>
        /// Loop time in location S9-2
        /// </summary>
        [Display(ShortName = "S9_2", Description = "Loop time in location S9-2")]
        public double? S9_2Seconds => S9_2?.TotalSeconds;

        #endregion

        #region A11-1

        /// <summary>
        /// Loop time in location A11-1
        /// </summary>
        [Display(ShortName = "A11_1", Description = "Loop time in location A11-1")]
        public double? A11_1Seconds => A11_1?.TotalSeconds;

        #endregion

        #region A11-2

        /// <summary>
        /// Loop time in location A11-2
        /// </summary>
        [Display(ShortName = "A11_2", Description = "Loop time in location A11-2")]
        public double? A11_2Seconds => A11_2?.TotalSeconds;

        #endregion

        #region A11-3

        /// <summary>
        /// Loop time in location A11-3
        /// </summary>
        [Display(ShortName = "A11_3", Description = "Loop time in location A11-3")]
        public double? A11_3Seconds => A11_3?.TotalSeconds;

        #endregion

        #region A18-1

        /// <summary>
        /// Loop time in location A18-1
        /// </summary>
        [Display(ShortName = "A18_1", Description = "Loop time in location A18-1")]
        public double? A18_1Seconds => A18_1?.TotalSeconds;

        #endregion

        /// <summary>
        /// Lets outside code raise a change notice by property name, for example for SessionId,
        /// CarId and LapNumber, which raise none themselves. Any non-empty string is passed on as
        /// given, without checking that it names a real property.
        /// </summary>
        public void NotifyPropertyChanged(string propName)
        {
            // Null and empty names are dropped here, so this method never forwards a blank name to
            // OnPropertyChanged.
            if (!string.IsNullOrEmpty(propName))
            {
                OnPropertyChanged(propName);
            }
        }

        /// <summary>
        /// Clears every location back to unset through the public setters. Each loop that held a
        /// value raises its two notices, and each loop that was already null raises none.
        /// SessionId, CarId and LapNumber keep their values. The list must name every loop
        /// property, or the one left out keeps its old time after a reset.
        /// </summary>
        public void ResetLoops()
        {
            // Notices go out one property at a time in this order. A listener that reads the
            // object during the calls may therefore see some loops cleared and others not yet
            // cleared.
            A18_2 = null;
            A18_3 = null;
            S6_1 = null;
            S6_2 = null;
            A6_1 = null;
            A6_2 = null;
            A6_3 = null;
            S7_1 = null;
            S7_2 = null;
            A7_1 = null;
            A7_2 = null;
            A7_3 = null;
            S8_1 = null;
            S8_2 = null;
            A8_1 = null;
            A8_2 = null;
            A8_3 = null;
            S9_1 = null;
            S9_2 = null;
            A11_1 = null;
            A11_2 = null;
            A11_3 = null;
            A18_1 = null;
        }

        /// <summary>
        /// Applies one timing record by converting its IntermediaryTime with
        /// AtomConverter.DoubleMsToTimeSpan and writing the result into the property that matches
        /// its TimeType. Each call overwrites the earlier time for that location, with no
        /// accumulation and no first-wins rule. A TimeType with no case below is ignored, so only
        /// the listed locations can be filled.
        /// </summary>
        public void SetLoopTime(InterTime loop)
        {
            // A null record returns before the try block, leaving all loops as they were.
            if (loop == null) return;

            // Any exception thrown in this block is discarded. A failed conversion leaves the
            // target loop unchanged. An exception from a change handler leaves the new value
            // stored, but the notices after it in that setter are not raised.
            try
            {
                // The conversion runs before the switch, so it happens even when the TimeType
                // matches no case and the result is then unused.
                var timeSpan = AtomConverter.DoubleMsToTimeSpan(loop.IntermediaryTime);

                // Each case writes through the public setter rather than the field, so the change
                // check and both notices apply. Writing the field directly would skip them and
                // leave bound views stale.
                switch (loop.TimeType)
                {
                    case TimeType.A18_2: A18_2 = timeSpan; break;
                    case TimeType.A18_3: A18_3 = timeSpan; break;
                    case TimeType.S6_1: S6_1 = timeSpan; break;
                    case TimeType.S6_2: S6_2 = timeSpan; break;
                    case TimeType.A6_1: A6_1 = timeSpan; break;
                    case TimeType.A6_2: A6_2 = timeSpan; break;
                    case TimeType.A6_3: A6_3 = timeSpan; break;
                    case TimeType.S7_1: S7_1 = timeSpan; break;
                    case TimeType.S7_2: S7_2 = timeSpan; break;
                    case TimeType.A7_1: A7_1 = timeSpan; break;
                    case TimeType.A7_2: A7_2 = timeSpan; break;
                    case TimeType.A7_3: A7_3 = timeSpan; break;
                    case TimeType.S8_1: S8_1 = timeSpan; break;
                    case TimeType.S8_2: S8_2 = timeSpan; break;
                    case TimeType.A8_1: A8_1 = timeSpan; break;
                    case TimeType.A8_2: A8_2 = timeSpan; break;
                    case TimeType.A8_3: A8_3 = timeSpan; break;
                    case TimeType.S9_1: S9_1 = timeSpan; break;
                    case TimeType.S9_2: S9_2 = timeSpan; break;
                    case TimeType.A11_1: A11_1 = timeSpan; break;
                    case TimeType.A11_2: A11_2 = timeSpan; break;
                    case TimeType.A11_3: A11_3 = timeSpan; break;
                    case TimeType.A18_1: A18_1 = timeSpan; break;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Reads a loop back by TimeType, mirroring the routing in SetLoopTime. For example, after
        /// SetLoopTime with TimeType.S7_1, GetLoopTime(TimeType.S7_1) returns the stored TimeSpan,
        /// which S7_1Seconds also exposes in seconds. The result is null both when the loop is
        /// unset and when the TimeType has no arm, so callers cannot tell those cases apart from
        /// the result alone.
        /// </summary>
        public TimeSpan? GetLoopTime(TimeType timeType)
        {
            try
            {
                // The discard arm maps any other TimeType to null, so an unlisted value does not
                // make the switch expression throw.
                return timeType switch
                {
                    TimeType.A18_2 => A18_2,
                    TimeType.A18_3 => A18_3,
                    TimeType.S6_1 => S6_1,
                    TimeType.S6_2 => S6_2,
                    TimeType.A6_1 => A6_1,
                    TimeType.A6_2 => A6_2,
                    TimeType.A6_3 => A6_3,
                    TimeType.S7_1 => S7_1,
                    TimeType.S7_2 => S7_2,
                    TimeType.A7_1 => A7_1,
                    TimeType.A7_2 => A7_2,
                    TimeType.A7_3 => A7_3,
                    TimeType.S8_1 => S8_1,
                    TimeType.S8_2 => S8_2,
                    TimeType.A8_1 => A8_1,
                    TimeType.A8_2 => A8_2,
                    TimeType.A8_3 => A8_3,
                    TimeType.S9_1 => S9_1,
                    TimeType.S9_2 => S9_2,
                    TimeType.A11_1 => A11_1,
                    TimeType.A11_2 => A11_2,
                    TimeType.A11_3 => A11_3,
                    TimeType.A18_1 => A18_1,
                    _ => null
                };
            }
            catch (Exception) { }

            // Reached only when the try block threw. The result is then null, the same as for an
            // unset loop.
            return null;
        }

        /// <summary>
        /// Shows only the lap's identity; for example, CarId 12 and LapNumber 3 give "Car 12 : Lap
        /// 3". SessionId and the loop times are left out, so instances from different sessions can
        /// print the same text.
        /// </summary>
        public override string ToString()
        {
            return $"Car {CarId} : Lap {LapNumber}";
        }
    }
}
