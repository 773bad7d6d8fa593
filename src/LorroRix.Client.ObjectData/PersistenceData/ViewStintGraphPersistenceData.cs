/*
 * Holds a stint graph view's saved settings: the selected cars, the value type, a time-based x
 * scale, y-axis limits in two sets and display switches. Clone makes an independent instance in
 * which the car array is freshly allocated and every other field is copied directly. Only the
 * legend switch defaults to true.
 */
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class ViewStintGraphPersistenceData : AtomPersistenceData
    {
        private string[] _selectedCars;
        private string _selectedValueType;
        private double? _xLastScaleTime;
        /// <summary>
        /// Two separate pairs of nullable limits are kept, and each value is null until it is
        /// stored.
        /// </summary>
        private double? _minYScale;
        private double? _maxYScale;
        private double? _minYScaleTime;
        private double? _maxYScaleTime;
        /// <summary>
        /// This switch starts true, so a new instance shows the legend unless a saved false value
        /// is applied.
        /// </summary>
        private bool _showLegend = true;
        private bool _showGlobalCarSelection;
        private bool _rangeManualEnabled;
        private bool _showWatchedOnly;

        public ViewStintGraphPersistenceData() { }

        public string[] SelectedCars
        {
            get { return _selectedCars; }
            set { _selectedCars = value; }
        }

        public string SelectedValueType
        {
            get { return _selectedValueType; }
            set { _selectedValueType = value; }
        }

        public double? XLastScaleTime
        {
            get { return _xLastScaleTime; }
            set { _xLastScaleTime = value; }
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

        public override object Clone()
        {
            ViewStintGraphPersistenceData data = new ViewStintGraphPersistenceData();

            // A new array of the same length keeps the clone's car selection apart from the
            // original. A null selection is copied as null.
            if (_selectedCars != null)
            {
                data._selectedCars = new string[_selectedCars.Length];
                Array.Copy(_selectedCars, data._selectedCars, _selectedCars.Length);
            }
            else
            {
                data._selectedCars = null;
            }

            // String.Clone returns the same instance, which is harmless because strings are
            // immutable. The ?. operator keeps null as null.
            data._selectedValueType = (string)_selectedValueType?.Clone();
            // The nullable doubles and booleans are value types, so plain assignment copies them
            // completely.
            data._xLastScaleTime = _xLastScaleTime;
            data._minYScale = _minYScale;
            data._maxYScale = _maxYScale;
            data._minYScaleTime = _minYScaleTime;
            data._maxYScaleTime = _maxYScaleTime;
            data._showLegend = _showLegend;
            data._showGlobalCarSelection = _showGlobalCarSelection;
            data._rangeManualEnabled = _rangeManualEnabled;
            data._showWatchedOnly = _showWatchedOnly;

            return data;
        }
    }
}
