/*
 * Holds one driver's driving-time figures for a race: totals, per-stint time ranges, a window
 * limit and lap averages. Values arrive through the constructors. Every property setter throws
 * once the base reports read-only, and otherwise calls OnPropertyChanged. GetDrivingTimeInWindow
 * walks the stint ranges and uses ComputeTotalDrivingTimeInWindow to sum how much of each stint
 * overlaps the window ending at the given race time. It returns that sum together with the stored
 * limit. Clone rebuilds the object through the full constructor with a fresh copy of the stint
 * dictionary.
 */
using System;
using Atom.Mvp;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.Client.ObjectData.Calculation
{
    /// <summary>
    /// One stint's span. GetDrivingTimeInWindow treats an EndTime of zero or less as still running,
    /// and only counts ranges flagged as current or not extrapolated; ExtrapolatedEndTime is not
    /// read there.
    /// </summary>
    public struct DrivingTimeRange
    {
        public Double StartTime { get; set; }
        public Double EndTime { get; set; }
        public Double ExtrapolatedEndTime { get; set; }
        public bool IsExtrapolated { get; set; }
        public bool IsCurrentStint { get; set; }
    }

    public class DriverResult : ReadOnlyViewModelBase
    {
        #region Ctors  
        /// <summary>
        /// Unlike the other constructors, this one does not clear _usePropertyChanged, so it keeps
        /// the base class's value.
        /// </summary>
        public DriverResult() { }

        public DriverResult(long driverId, double totalDrivingTime, double totalDrivingTimeExtrapolated, IReadOnlyDictionary<int, DrivingTimeRange> drivingTimes, double maxDrivingTimeInWindow)
        {
            _usePropertyChanged = false;
            // Fields are written directly rather than through the setters, so construction runs no
            // read-only check and raises no change notification.
            _driverId = driverId;
            _totalDrivingTime = totalDrivingTime;
            _totalDrivingTimeExtrapolated = totalDrivingTimeExtrapolated;
            _drivingTimes = drivingTimes;
            _maxDrivingTimeInWindow = maxDrivingTimeInWindow;
        }

        /// <summary>
        /// Chains to the five-argument constructor and then adds the four averages; with the
        /// shorter constructor they stay 0.
        /// </summary>
        public DriverResult(long driverId, double totalDrivingTime, double totalDrivingTimeExtrapolated, IReadOnlyDictionary<int, DrivingTimeRange> drivingTimes, double maxDrivingTimeInWindow, double avgDriverLaptime, double avgDriverTrackTimeIN, double avgDriverTrackTimeOUT, double avgDriver20PercentBestLaptime)
            : this(driverId, totalDrivingTime, totalDrivingTimeExtrapolated, drivingTimes, maxDrivingTimeInWindow)
        {
            _avgDriverLaptime = avgDriverLaptime;
            _avgDriverTrackTimeIN = avgDriverTrackTimeIN;
            _avgDriverTrackTimeOUT = avgDriverTrackTimeOUT;
            _avgDriver20PercentBestLaptime = avgDriver20PercentBestLaptime;
        }

        #endregion

        #region DrivingTimeProperties
        public long DriverId
        {
            get { return _driverId; }
            private set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                this._driverId = value;

                OnPropertyChanged("DriverId");
            }
        }

        /// <summary>
        /// Key : Stint index, value : driving time.
        /// </summary>
        public IReadOnlyDictionary<int, DrivingTimeRange> DrivingTimes
        {
            get { return _drivingTimes; }
            // The only public setter here. It replaces the whole dictionary reference, and
            // assigning null makes GetDrivingTimeInWindow return NaNs.
            set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                _drivingTimes = value;

                OnPropertyChanged("DrivingTimes");
            }
        }

        public double TotalDrivingTimeInRace
        {
            get { return _totalDrivingTime; }
            private set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                this._totalDrivingTime = value;

                OnPropertyChanged("TotalDrivingTimeInRace");
            }
        }
        public double TotalDrivingTimeExtrapolated
        {
            get { return _totalDrivingTimeExtrapolated; }
            private set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                this._totalDrivingTimeExtrapolated = value;

                OnPropertyChanged("TotalDrivingTimeExtrapolated");
            }
        }

        public double MaxDrivingTimeInWindow
        {
            get { return _maxDrivingTimeInWindow; }
            private set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                this._maxDrivingTimeInWindow = value;

                OnPropertyChanged("MaxDrivingTimeInWindow");
            }
        }

        public double AvgDriverLaptime
        {
            get { return _avgDriverLaptime; }
            private set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                this._avgDriverLaptime = value;

                OnPropertyChanged("AvgDriverLaptime");
            }
        }
        public double AvgDriverTrackTimeIN
        {
            get { return _avgDriverTrackTimeIN; }
            private set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                this._avgDriverTrackTimeIN = value;

                OnPropertyChanged("AvgDriverTrackTimeIN");
            }
        }
        public double AvgDriverTrackTimeOUT
        {
            get { return _avgDriverTrackTimeOUT; }
            private set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                this._avgDriverTrackTimeOUT = value;

                OnPropertyChanged("AvgDriverTrackTimeOUT");
            }
        }
        public double AvgDriver20PercentBestLaptime
        {
            get { return _avgDriver20PercentBestLaptime; }
            private set
            {
                if (IsReadOnly)
                    throw GetNoEditableException();

                this._avgDriver20PercentBestLaptime = value;

                OnPropertyChanged("AvgDriver20PercentBestLaptime");
            }
        }
        #endregion

        #region Methods
        public override object Clone()
        {
            // The stint map is copied into a new Dictionary; because DrivingTimeRange is a struct,
            // its entries are copied by value, and null stays null. Going through the constructor
            // also leaves the clone with _usePropertyChanged false.
            return new DriverResult(_driverId, _totalDrivingTime, _totalDrivingTimeExtrapolated, _drivingTimes != null ? _drivingTimes.ToDictionary(x => x.Key, v => v.Value) : null, this._maxDrivingTimeInWindow, this._avgDriverLaptime, this._avgDriverTrackTimeIN, this._avgDriverTrackTimeOUT, this._avgDriver20PercentBestLaptime);
        }

        /// <summary>
        /// Compute Time that the driver is driving in a driving time window.
        /// </summary>
        /// <returns></returns>
        public (double, double) GetDrivingTimeInWindow(double windowSize, double racetime)
        {
            // Both parts of the result, the stored limit included, come back as NaN here, so
            // callers must test for NaN rather than zero.
            if (windowSize < 0 || racetime < 0 || _drivingTimes == null)
                return (double.NaN, double.NaN);

            double drivingTimeWindow = 0;

            // Scaled by 1000 into the unit of racetime and the stint times, which
            // ComputeTotalDrivingTimeInWindow treats as milliseconds.
            double windowSizeInMs = windowSize * 1000;

            // The window start is clamped at 0, so early in a race the window is shorter. For
            // example, racetime 1,000,000 with a 3,600,000 window gives ws = 0 and we = 1,000,000.
            double ws = Math.Max(racetime - windowSizeInMs, 0);
            double we = racetime;
            double st, et = 0;

            foreach (var stint in _drivingTimes.Values)
            {
                st = stint.StartTime;

                // An open stint (end of 0 or less) is cut off at the current race time.
                et = stint.EndTime <= 0 ? racetime : stint.EndTime;

                // Extrapolated stints are skipped unless they are the current stint. Keys are
                // ignored, so stint order does not affect the sum.
                if (stint.IsCurrentStint || stint.IsExtrapolated == false)
                    drivingTimeWindow = ComputeTotalDrivingTimeInWindow(drivingTimeWindow, ws, we, st, et);
            }

            // The second value is the stored limit passed in at construction, not something
            // computed here.
            return (drivingTimeWindow, _maxDrivingTimeInWindow);

        }

        /// <summary>
        /// Compute total driving time in window.
        /// Times are in milliseconds
        /// </summary>
        private double ComputeTotalDrivingTimeInWindow(double drivingTimeWindow, double ws, double we, double startTime, double endTime) 
        {
            // Covers four overlap cases. For a window of 1000–5000: a stint of 0–6000 covers the
            // whole window and adds 4000; a stint of 2000–6000 adds 3000; a stint of 0–3000 adds
            // 2000; a stint of 2000–3000 lies inside and adds 1000. A stint wholly before or after
            // the window matches no branch and adds nothing.
            if (ws >= startTime && we <= endTime)
            {                
                drivingTimeWindow += (we - ws);

            }
            else if (we > startTime && ws <= startTime && we < endTime)
            {                
                drivingTimeWindow += (we - startTime);

            }
            else if (endTime >= ws && endTime <= we && startTime < ws)
            {                
                drivingTimeWindow += (endTime - ws);

            }
            else if (ws <= startTime && we >= endTime)
            {
                drivingTimeWindow += (endTime - startTime);
            }

            return drivingTimeWindow;
        }

        #endregion

        #region Private Fields
        private long _driverId;
        /// <summary>
        /// Keyed by stint index; GetDrivingTimeInWindow reads only the values.
        /// </summary>
        private IReadOnlyDictionary<int, DrivingTimeRange> _drivingTimes;
        private double _totalDrivingTime;
        private double _totalDrivingTimeExtrapolated;
        private double _maxDrivingTimeInWindow;
        private double _avgDriverLaptime;
        private double _avgDriverTrackTimeIN;
        private double _avgDriverTrackTimeOUT;
        private double _avgDriver20PercentBestLaptime;
        #endregion
    }
}
