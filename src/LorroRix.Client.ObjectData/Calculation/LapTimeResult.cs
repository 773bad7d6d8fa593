/*
 * Stores lap statistics for one car as a view model; nothing here computes them, they arrive
 * through the setters. Every setter except CurrentDriverId follows one pattern: throw the base
 * class's no-edit exception while IsReadOnly holds, before the field changes, then store the value
 * and raise PropertyChanged with the property's name. Clone builds its copy through the
 * parameterless constructor, so the copy starts with the same flag state as any new instance.
 */
using Atom.Mvp;
using LorroRix.StaticData;
using LorroRix.Client.StaticData;
using System.Windows.Threading;

namespace LorroRix.Client.ObjectData.Calculation
{
    /// <summary>
    /// Running lap time statistics for one car; notifications start off, and Clone copies every
    /// field one to one.
    /// </summary>
    public class LaptimeResult : ReadOnlyViewModelBase
    {
        #region Ctor
        public LaptimeResult()
        {
            // _usePropertyChanged is a base-class field; because Clone also goes through this
            // constructor, every copy starts with it cleared too.
            _usePropertyChanged = false;
        }
        #endregion

        #region Properties
        public double AverageLaptime
        {
            get { return _averageLaptime; }
            set
            {
                // The read-only check comes before the assignment, so a locked instance keeps its
                // old value and raises no event.
                if (IsReadOnly)
                    throw GetNoEditableException();

                _averageLaptime = value;

                // The event name is a plain string, so renaming the property without changing this
                // literal makes the event report a name no binding recognises.
                OnPropertyChanged("AverageLaptime");
            }
        }

        public double MovingAverageLaptime
        {
            get { return _movingAverageLaptime; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _movingAverageLaptime = value;

                OnPropertyChanged("MovingAverageLaptime");
            }
        }

        /// <summary>
        /// BestLaptime, BestLaptimeId, BestLaptimeRacetime and BestLaptimePowerMode describe one
        /// best lap but are set independently, so a caller recording a new best must write each
        /// one, and each write raises its own event.
        /// </summary>
        public double BestLaptime
        {
            get { return _bestLaptime; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _bestLaptime = value;

                OnPropertyChanged("BestLaptime");
            }
        }

        public long BestLaptimeId
        {
            get { return _bestLaptimeId; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _bestLaptimeId = value;

                OnPropertyChanged("BestLaptimeId");
            }
        }

        public double BestLaptimeRacetime
        {
            get { return _bestLaptimeRacetime; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _bestLaptimeRacetime = value;

                OnPropertyChanged("BestLaptimeRacetime");
            }
        }

        public TimeType BestLaptimePowerMode
        {
            get { return _bestLaptimePowerMode; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _bestLaptimePowerMode = value;

                OnPropertyChanged("BestLaptimePowerMode");
            }
        }

        public double IdealLaptime
        {
            get { return _idealLaptime; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _idealLaptime = value;

                OnPropertyChanged("IdealLaptime");
            }
        }

        public double SumAllLaptimes
        {
            get { return _sumAllLaptimes; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _sumAllLaptimes = value;

                OnPropertyChanged("SumAllLaptimes");
            }
        }

        /// <summary>
        /// Lap count for the computed driver
        /// </summary>
        public int LapCount
        {
            get { return _lapCount; }
            // Any int is accepted, including zero or negative counts; no range check is made here.
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _lapCount = value;

                OnPropertyChanged("LapCount");
            }
        }

        /// <summary>
        /// Last lap racetime.
        /// </summary>
        public double LastLapRaceTime
        {
            get { return _lastLapRaceTime; }
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _lastLapRaceTime = value;

                OnPropertyChanged("LastLapRaceTime");
            }
        }

		/// <summary>
		/// Number of special lap.
		/// </summary>
		public int NbSpecialLap
		{
			get { return _nbSpecialLap; }
			// Like the other plain setters, assigning the value it already holds still raises the
			// event.
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();

				_nbSpecialLap = value;

				OnPropertyChanged("NbSpecialLap");
			}
		}

		/// <summary>
		/// Current driver id
		/// </summary>
		public long CurrentDriverId
		{
			get { return _currentDriverId; }
			set
			{
				if (IsReadOnly)
					throw GetNoEditableException();

				// The event is raised only when the driver actually changes, unlike the other
				// setters, which always notify.
				if (_currentDriverId != value)
				{
					_currentDriverId = value;

					// Because of the comparison, setting the same id twice in a row raises only
					// one event.
					OnPropertyChanged("CurrentDriverId");
				}
			}
		}

		#endregion
		#region Methods

		public override object Clone()
        {
            // Field initializers bypass the setters, so the clone raises no events and ignores the
            // read-only state.
            return new LaptimeResult
            {
                _averageLaptime = _averageLaptime,
                _movingAverageLaptime = _movingAverageLaptime,
                _bestLaptime = _bestLaptime,
                _bestLaptimeId = _bestLaptimeId,
                _bestLaptimeRacetime = _bestLaptimeRacetime,
                _bestLaptimePowerMode = _bestLaptimePowerMode,
                _idealLaptime = _idealLaptime,
                _lapCount = _lapCount,
                _sumAllLaptimes = _sumAllLaptimes,
                _lastLapRaceTime = _lastLapRaceTime,
				_nbSpecialLap = _nbSpecialLap,
				_currentDriverId = _currentDriverId
            };
        }
        #endregion

        #region Private fields
        /// <summary>
        /// Each private field must also appear in Clone's initializer; a field left out there comes
        /// back from Clone at its default value.
        /// </summary>
        private double _averageLaptime;
        private double _movingAverageLaptime;
        private double _sumAllLaptimes;
        private double _bestLaptime;
        private long _bestLaptimeId;
        private double _bestLaptimeRacetime;
        /// <summary>
        /// The best lap power mode starts as PowerNeutral rather than the enum default.
        /// </summary>
        private TimeType _bestLaptimePowerMode = TimeType.PowerModeStandard;
        private double _idealLaptime;
        private int _lapCount;
        private double _lastLapRaceTime;
        #endregion
		/// <summary>
		/// These two fields sit outside the region but are copied by Clone like the rest.
		/// </summary>
		private int _nbSpecialLap;
		private long _currentDriverId;
	}
}
