/*
 * Stores the saved state of a lap time graph view. This covers the selected cars and drivers, the
 * time type, the x-axis type, several separate x-axis and y-axis scale values, display switches, a
 * drivers mode flag and a stint numbers string. Each scale value has its own field, so writing one
 * leaves the others as they were. Clone returns an independent instance in which both string
 * arrays are newly allocated copies and every other field is assigned directly. Only the legend
 * switch starts true; all other fields start at their type defaults.
 */
using Atom.Core.Persistence;
using LorroRix.StaticData;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class ViewLaptimeGraphPersistenceData : AtomPersistenceData
    {
        private string[] _selectedCars;
        private string[] _selectedDrivers;
        private string _selectedTimeType;
        /// <summary>
        /// This type comes from LorroRix.StaticData and is copied in Clone by plain assignment.
        /// </summary>
        private AxisType _selectedXAxisType;
        /// <summary>
        /// The four XLastScale fields are independent nullable values. Null means no scale is
        /// stored for that slot.
        /// </summary>
        private double? _xLastScale;
        private double? _xLastScaleTime;
        private double? _xLastScaleSorted;
        private double? _xLastScaleRaisingAverage;
        private double? _minYScale;
        private double? _maxYScale;
        private double? _minYScaleTime;
        private double? _maxYScaleTime;
        /// <summary>
        /// Only this switch starts true; the other booleans start false.
        /// </summary>
        private bool _showLegend = true;
        private bool _showGlobalCarSelection;
        private bool _rangeManualEnabled;
        private bool _showWatchedOnly;
        private bool _driversMode;
        /// <summary>
        /// The stint numbers are held as a single string, not a list. This class neither parses nor
        /// checks its contents.
        /// </summary>
        private string _stintNumbers;

        public ViewLaptimeGraphPersistenceData() { }

        public string[] SelectedCars
        {
            get { return _selectedCars; }
            set { _selectedCars = value; }
        }

        public string[] SelectedDrivers
        {
            get { return _selectedDrivers; }
            set { _selectedDrivers = value; }
        }

        public string SelectedTimeType
        {
            get { return _selectedTimeType; }
            set { _selectedTimeType = value; }
        }

        public AxisType SelectedXAxisType
        {
            get { return _selectedXAxisType; }
            set { _selectedXAxisType = value; }
        }

        public double? XLastScale
        {
            get { return _xLastScale; }
            set { _xLastScale = value; }
        }

        public double? XLastScaleTime
        {
            get { return _xLastScaleTime; }
            set { _xLastScaleTime = value; }
        }

        public double? XLastScaleSorted
        {
            get { return _xLastScaleSorted; }
            set { _xLastScaleSorted = value; }
        }

        public double? XLastScaleRaisingAverage
        {
            get { return _xLastScaleRaisingAverage; }
            set { _xLastScaleRaisingAverage = value; }
        }

        public double? MinYScale
        {
            get { return _minYScale; }
            set { _minYScale = value; }
        }

        public double? MaxYScale
        {
            get { return _maxYScale; }
            set { _maxYScale = value; }
        }

        public double? MinYScaleTime
        {
            get { return _minYScaleTime; }
            set { _minYScaleTime = value; }
        }

        public double? MaxYScaleTime
        {
            get { return _maxYScaleTime; }
            set { _maxYScaleTime = value; }
        }

        public bool ShowLegend
        {
            get { return _showLegend; }
            set { _showLegend = value; }
        }

        public bool ShowGlobalCarSelection
        {
            get { return _showGlobalCarSelection; }
            set { _showGlobalCarSelection = value; }
        }

        public bool RangeManualEnabled
        {
            get { return _rangeManualEnabled; }
            set { _rangeManualEnabled = value; }
        }

        public bool ShowWatchedOnly
        {
            get { return _showWatchedOnly; }
            set { _showWatchedOnly = value; }
        }

        public bool DriversMode
        {
            get { return _driversMode; }
            set { _driversMode = value; }
        }

        public string StintNumbers
        {
            get { return _stintNumbers; }
            set { _stintNumbers = value; }
        }

        public override object Clone()
        {
            ViewLaptimeGraphPersistenceData data = new ViewLaptimeGraphPersistenceData();

            // Each array gets its own copy of the same length, so edits to the clone's selection
            // leave the source unchanged. A null array stays null and does not become an empty
            // one.
            if (_selectedCars != null)
            {
                data._selectedCars = new string[_selectedCars.Length];
                Array.Copy(_selectedCars, data._selectedCars, _selectedCars.Length);
            }
            else
            {
                data._selectedCars = null;
            }

            // The driver selection follows the same rule as the car selection and is copied
            // independently of it.
            if (_selectedDrivers != null)
            {
                data._selectedDrivers = new string[_selectedDrivers.Length];
                Array.Copy(_selectedDrivers, data._selectedDrivers, _selectedDrivers.Length);
            }
            else
            {
                data._selectedDrivers = null;
            }

            // For a non-null string, Clone returns the same instance. Sharing it has no effect on
            // either object because strings are immutable, and a null value stays null.
            data._selectedTimeType = (string)_selectedTimeType?.Clone();
            data._selectedXAxisType = _selectedXAxisType;
            // The nullable doubles are copied by value, so their null state carries over
            // unchanged.
            data._xLastScale = _xLastScale;
            data._xLastScaleTime = _xLastScaleTime;
            data._xLastScaleSorted = _xLastScaleSorted;
            data._xLastScaleRaisingAverage = _xLastScaleRaisingAverage;
            data._minYScale = _minYScale;
            data._maxYScale = _maxYScale;
            data._minYScaleTime = _minYScaleTime;
            data._maxYScaleTime = _maxYScaleTime;
            data._showLegend = _showLegend;
            data._showGlobalCarSelection = _showGlobalCarSelection;
            data._rangeManualEnabled = _rangeManualEnabled;
            data._showWatchedOnly = _showWatchedOnly;
            data._driversMode = _driversMode;
            // This string is assigned without Clone, which gives the same result as the Clone call
            // used for the time type: both instances refer to one immutable string.
            data._stintNumbers = _stintNumbers;

            return data;
        }
    }
}
