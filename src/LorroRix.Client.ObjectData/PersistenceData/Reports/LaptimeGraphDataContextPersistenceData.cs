/*
 * Saves the lap time graph settings as a data contract. They cover the selected cars and drivers,
 * the time type and X axis type, remembered X scales for four cases, two Y ranges and several
 * display switches. Each value sits in a private field behind a plain property. Clone copies those
 * fields straight into a new instance. Arrays are copied, and the strings and nullable numbers are
 * assigned as they are.
 */
using System.Runtime.Serialization;
using LorroRix.Client.ObjectData.Interfaces;
using LorroRix.StaticData;

namespace LorroRix.Client.ObjectData.PersistenceData.Reports
{
    [System.Serializable]
    [DataContract]
    public class LaptimeGraphDataContextPersistenceData : DataContextPersistenceDataBase
    {
        /// <summary>
        /// Car and driver selections as string arrays; null and empty stay distinct through Clone.
        /// </summary>
        private string[] _selectedCars;
        private string[] _selectedDrivers;
        private string _selectedTimeType;
        private AxisType _selectedXAxisType;
        /// <summary>
        /// Four separate remembered X scales, for the plain, time, sorted and raising-average
        /// cases. Each may be null, and Clone copies null as it is.
        /// </summary>
        private double? _xLastScale;
        private double? _xLastScaleTime;
        private double? _xLastScaleSorted;
        private double? _xLastScaleRaisingAverage;
        /// <summary>
        /// Two Y ranges: this MinYScale/MaxYScale pair and a separate pair with the Time suffix.
        /// </summary>
        private double? _minYScale;
        private double? _maxYScale;
        private double? _minYScaleTime;
        private double? _maxYScaleTime;
        private bool _showGlobalCarSelection;
        private bool _rangeManualEnabled;
        private bool _showWatchedOnly;
        private bool _driversMode;
        private string _stintNumbers;

        public LaptimeGraphDataContextPersistenceData()
            : base()
        {

        }


        /// <summary>
        /// Fixed name of the data source builder these settings belong to.
        /// </summary>
        public override string DataContextId => "LaptimeGraphDataSourceBuilder";

        /// <summary>
        /// DataMember orders run from 1 to 17 without gaps. A new member should take 18 or higher
        /// so the existing members keep their order in the contract.
        /// </summary>
        [DataMember(Order = 1)]
        public string[] SelectedCars
        {
            get { return _selectedCars; }
            set { _selectedCars = value; }
        }

        [DataMember(Order = 2)]
        public string[] SelectedDrivers
        {
            get { return _selectedDrivers; }
            set { _selectedDrivers = value; }
        }

        [DataMember(Order = 3)]
        public string SelectedTimeType
        {
            get { return _selectedTimeType; }
            set { _selectedTimeType = value; }
        }

        [DataMember(Order = 4)]
        public AxisType SelectedXAxisType
        {
            get { return _selectedXAxisType; }
            set { _selectedXAxisType = value; }
        }

        [DataMember(Order = 5)]
        public double? XLastScale
        {
            get { return _xLastScale; }
            set { _xLastScale = value; }
        }

        [DataMember(Order = 6)]
        public double? XLastScaleTime
        {
            get { return _xLastScaleTime; }
            set { _xLastScaleTime = value; }
        }

        [DataMember(Order = 7)]
        public double? XLastScaleSorted
        {
            get { return _xLastScaleSorted; }
            set { _xLastScaleSorted = value; }
        }

        [DataMember(Order = 8)]
        public double? XLastScaleRaisingAverage
        {
            get { return _xLastScaleRaisingAverage; }
            set { _xLastScaleRaisingAverage = value; }
        }

        [DataMember(Order = 9)]
        public double? MinYScale
        {
            get { return _minYScale; }
            set { _minYScale = value; }
        }

        [DataMember(Order = 10)]
        public double? MaxYScale
        {
            get { return _maxYScale; }
            set { _maxYScale = value; }
        }

        [DataMember(Order = 11)]
        public double? MinYScaleTime
        {
            get { return _minYScaleTime; }
            set { _minYScaleTime = value; }
        }

        [DataMember(Order = 12)]
        public double? MaxYScaleTime
        {
            get { return _maxYScaleTime; }
            set { _maxYScaleTime = value; }
        }

        [DataMember(Order = 13)]
        public bool ShowGlobalCarSelection
        {
            get { return _showGlobalCarSelection; }
            set { _showGlobalCarSelection = value; }
        }

        [DataMember(Order = 14)]
        public bool RangeManualEnabled
        {
            get { return _rangeManualEnabled; }
            set { _rangeManualEnabled = value; }
        }

        [DataMember(Order = 15)]
        public bool ShowWatchedOnly
        {
            get { return _showWatchedOnly; }
            set { _showWatchedOnly = value; }
        }

        [DataMember(Order = 16)]
        public bool DriversMode
        {
            get { return _driversMode; }
            set { _driversMode = value; }
        }

        /// <summary>
        /// Stored as one string, not as an array.
        /// </summary>
        [DataMember(Order = 17)]
        public string StintNumbers
        {
            get { return _stintNumbers; }
            set { _stintNumbers = value; }
        }

        /// <summary>
        /// Every serialized field must be copied here by hand; a field added later but left out of
        /// this method is lost in the clone.
        /// </summary>
        public override object Clone()
        {
            var dataContext = new LaptimeGraphDataContextPersistenceData();

            // A new array of the same length is filled, so editing the clone's selection does not
            // reach the original. For example, ["7","12"] becomes a separate two-element array
            // holding the same strings.
            if (_selectedCars != null)
            {
                dataContext._selectedCars = new string[_selectedCars.Length];
                System.Array.Copy(_selectedCars, dataContext._selectedCars, _selectedCars.Length);
            }
            else
            {
                dataContext._selectedCars = null;
            }

            // Drivers are copied the same way, and a null array stays null.
            if (_selectedDrivers != null)
            {
                dataContext._selectedDrivers = new string[_selectedDrivers.Length];
                System.Array.Copy(_selectedDrivers, dataContext._selectedDrivers, _selectedDrivers.Length);
            }
            else
            {
                dataContext._selectedDrivers = null;
            }

            // String.Clone returns the same instance, so this only shares the reference. The
            // null-conditional keeps a null time type null instead of throwing.
            dataContext._selectedTimeType = (string)_selectedTimeType?.Clone();
            dataContext._selectedXAxisType = _selectedXAxisType;
            dataContext._xLastScale = _xLastScale;
            dataContext._xLastScaleTime = _xLastScaleTime;
            dataContext._xLastScaleSorted = _xLastScaleSorted;
            dataContext._xLastScaleRaisingAverage = _xLastScaleRaisingAverage;
            dataContext._minYScale = _minYScale;
            dataContext._maxYScale = _maxYScale;
            dataContext._minYScaleTime = _minYScaleTime;
            dataContext._maxYScaleTime = _maxYScaleTime;
            dataContext._showGlobalCarSelection = _showGlobalCarSelection;
            dataContext._rangeManualEnabled = _rangeManualEnabled;
            dataContext._showWatchedOnly = _showWatchedOnly;
            dataContext._driversMode = _driversMode;
            // Assigned directly; strings are immutable, so sharing the reference is enough.
            dataContext._stintNumbers = _stintNumbers;

            return dataContext;
        }
    }
}
