/*
 * Holds the figures for one stint: lap time average, median, deviation, minimum and maximum, lap
 * counts, start time, duration, driver and flags, plus the list of laps. Every setter refuses
 * changes once the base class reports IsReadOnly, and otherwise raises a change notification for
 * its property. The lap list is copied on the way in and, when read-only, handed out only as a
 * read-only wrapper. Clone copies the fields directly and bypasses the setters.
 */
using System;
using System.Collections.Generic;
using Atom.Mvp;
using LorroRix.Client.ObjectData.Entities;

namespace LorroRix.Client.ObjectData.Calculation
{
    public class StintResult : ReadOnlyViewModelBase
    {
        #region Attributes

        private double _averageLaptime;
        private int    _validLapCount;
        private int    _lapCount;
        private double _medianLaptime;
        private double _deviationLaptime;
        private double _minLaptime;
        private double _maxLaptime;
        private int    _stintNumber;
        private double _stintStartTime;
        private long   _stintStartPassingtime;
        private double _stintDuration;
        /// <summary>
        /// Nullable, so a stint may carry no driver id or driver stint count at all.
        /// </summary>
        private long?  _driverId;
        private int?   _driverStintCount;
        private bool   _isCurrentStint;
        private bool   _isExtrapolatedStint;

        /// <summary>
        /// Null on a new instance until Laptimes is set. Until then the getter returns null when
        /// writable and throws when read-only, because AsReadOnly is called on a null list. Clone
        /// always gives the copy a list.
        /// </summary>
        private List<LapInfo> _laptimes;

        #endregion Attributes

        #region Constructors

        /// <summary>
        /// Clone goes through this constructor as well, so every copy starts with
        /// _usePropertyChanged cleared too.
        /// </summary>
        public StintResult()
        {
            _usePropertyChanged = false;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The same pattern holds for every scalar property below. The IsReadOnly check comes
        /// first, so a frozen result never changes. The notification fires on every assignment,
        /// even when the new value equals the old one.
        /// </summary>
        public double AverageLaptime
        {
            get => _averageLaptime;
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _averageLaptime = value;
                OnPropertyChanged(nameof(AverageLaptime));
            }
        }

        public int ValidLapCount
        {
            get => _validLapCount;
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _validLapCount = value;
                OnPropertyChanged(nameof(ValidLapCount));
            }
        }

        public int LapCount
        {
            get => _lapCount;
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _lapCount = value;
                OnPropertyChanged(nameof(LapCount));
            }
        }

        public double MedianLaptime
        {
            get => _medianLaptime;
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _medianLaptime = value;
                OnPropertyChanged(nameof(MedianLaptime));
            }
        }

        public double DeviationLaptime
        {
            get => _deviationLaptime;
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _deviationLaptime = value;
                OnPropertyChanged(nameof(DeviationLaptime));
            }
        }

        public double MinLaptime
        {
            get => _minLaptime;
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _minLaptime = value;
                OnPropertyChanged(nameof(MinLaptime));
            }
        }

        public double MaxLaptime
        {
            get => _maxLaptime;
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _maxLaptime = value;
                OnPropertyChanged(nameof(MaxLaptime));
            }
        }

        public int StintNumber
        {
            get => _stintNumber;
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _stintNumber = value;
                OnPropertyChanged(nameof(StintNumber));
            }
        }

        /// <summary>
        /// Kept alongside StintStartPassingtime, which holds the stint start as a long rather than
        /// a double. The two are set independently, and nothing here keeps them in step.
        /// </summary>
        public Double StintStartTime
        {
            get => _stintStartTime;
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _stintStartTime = value;
                OnPropertyChanged(nameof(StintStartTime));
            }
        }

        public long StintStartPassingtime
        {
            get => _stintStartPassingtime;
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _stintStartPassingtime = value;
                OnPropertyChanged(nameof(StintStartPassingtime));

            }
        }

        public double StintDuration
        {
            get => _stintDuration;
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _stintDuration = value;
                OnPropertyChanged(nameof(StintDuration));
            }
        }

        public long? DriverId
        {
            get => _driverId;
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _driverId = value;
                OnPropertyChanged(nameof(DriverId));
            }
        }

        public int? DriverStintCount
        {
            get => _driverStintCount;
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _driverStintCount = value;
                OnPropertyChanged(nameof(DriverStintCount));
            }
        }

        /// <summary>
        /// IsCurrentStint and IsExtrapolatedStint are independent flags, and no code here prevents
        /// both being true.
        /// </summary>
        public bool IsCurrentStint
        {
            get => _isCurrentStint;
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _isCurrentStint = value;
                OnPropertyChanged(nameof(IsCurrentStint));
            }

        }

        public bool IsExtrapolatedStint
        {
            get => _isExtrapolatedStint;
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                _isExtrapolatedStint = value;
                OnPropertyChanged(nameof(IsExtrapolatedStint));
            }
        }

        /// <summary>
        /// When read-only, callers get a ReadOnlyCollection wrapper, so casting back to List can't
        /// be used to add or remove laps. When writable they get the live list, and changes made
        /// through it skip the IsReadOnly check and raise no notification.
        /// </summary>
        public IEnumerable<LapInfo> Laptimes
        {
            get
            {
                if (IsReadOnly)
                {
                    return _laptimes.AsReadOnly();
                }

                return _laptimes;
            }
            set
            {
                if (IsReadOnly) throw GetNoEditableException();

                // Copies the incoming sequence so later changes to the caller's collection don't
                // leak into this stint. A null value makes the List constructor throw
                // ArgumentNullException.
                _laptimes = new List<LapInfo>(value);
                OnPropertyChanged(nameof(Laptimes));
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Assigning fields instead of properties skips the read-only check, so even a read-only
        /// result can be cloned, and it raises no notifications. The lap list is a new List holding
        /// the same LapInfo items, and a null list becomes empty. No read-only state is set on the
        /// copy here.
        /// </summary>
        public override object Clone() => new StintResult
            {
                _averageLaptime = this._averageLaptime,
                _validLapCount = this._validLapCount,
                _lapCount = this._lapCount,
                _driverId = this._driverId,
                _isCurrentStint = this._isCurrentStint,
                _isExtrapolatedStint = this._isExtrapolatedStint,
                _laptimes = this._laptimes != null ? new List<LapInfo>(this._laptimes) : new List<LapInfo>(),
                _stintDuration = this._stintDuration,
                _stintNumber = this._stintNumber,
                _stintStartTime = this._stintStartTime,
                _stintStartPassingtime = this._stintStartPassingtime,
                _deviationLaptime = this._deviationLaptime,
                _driverStintCount = this._driverStintCount,
                _maxLaptime = this._maxLaptime,
                _minLaptime = this._minLaptime,
                _medianLaptime = this._medianLaptime
            };

        #endregion Methods

    }
}
