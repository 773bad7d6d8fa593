/*
 * Keeps the saved state of a gap graph view: the selected cars, the reference car and lap time,
 * the axis scale limits and several display switches. Unlike the report-level gap graph data, it
 * carries no data-contract attributes, and it stores the reference lap time as a nullable decimal
 * instead of a TimeSpan. Clone builds a separate instance with its own copy of the car array and
 * copies every other field directly. Because each field is assigned, the true defaults of the
 * legend and extrapolation switches never replace a value being cloned.
 */
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class ViewGapGraphPersistenceData : AtomPersistenceData
    {
        private string[] _selectedCars;
        private string _selectedRefCar;
        private double? _xLastScale;
        private double? _minYScale;
        private double? _maxYScale;
        private decimal? _selectedRefLaptime;
        /// <summary>
        /// This switch starts true, so a newly constructed instance shows the legend until a stored
        /// value turns it off.
        /// </summary>
        private bool _showLegend = true;
        private bool _showGlobalCarSelection;
        private bool _rangeManualEnabled;
        private bool _showWatchedOnly;
        /// <summary>
        /// This switch also defaults to true, while the other switches start false.
        /// </summary>
        private bool _showExtrapolated = true;
        private bool _showGhosts;

        public ViewGapGraphPersistenceData() { }

        public string[] SelectedCars
        {
            get { return _selectedCars; }
            set { _selectedCars = value; }
        }

        public string SelectedRefCar
        {
            get { return _selectedRefCar; }
            set { _selectedRefCar = value; }
        }

        public double? XLastScale
        {
            get { return _xLastScale; }
            set { _xLastScale = value; }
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

        public decimal? SelectedRefLaptime
        {
            get { return _selectedRefLaptime; }
            set { _selectedRefLaptime = value; }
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

        public bool ShowExtrapolated
        {
            get { return _showExtrapolated; }
            set { _showExtrapolated = value; }
        }

        public bool ShowGhosts
        {
            get { return _showGhosts; }
            set { _showGhosts = value; }
        }

        public override object Clone()
        {
            ViewGapGraphPersistenceData data = new ViewGapGraphPersistenceData();

            // Copying into a new array keeps later edits to either instance's selection separate.
            // A null array is carried over as null.
            if (_selectedCars != null)
            {
                data._selectedCars = new string[_selectedCars.Length];
                Array.Copy(_selectedCars, data._selectedCars, _selectedCars.Length);
            }
            else
            {
                data._selectedCars = null;
            }


            // The null-conditional operator leaves a null reference car null. For a non-null
            // string, Clone returns that same string.
            data._selectedRefCar = (string)_selectedRefCar?.Clone();

            data._xLastScale = _xLastScale;
            data._minYScale = _minYScale;
            data._maxYScale = _maxYScale;
            // A nullable decimal is copied by value, and the null case is copied as well.
            data._selectedRefLaptime = _selectedRefLaptime;
            data._showLegend = _showLegend;
            data._showGlobalCarSelection = _showGlobalCarSelection;
            data._rangeManualEnabled = _rangeManualEnabled;
            data._showWatchedOnly = _showWatchedOnly;
            data._showExtrapolated = _showExtrapolated;
            data._showGhosts = _showGhosts;

            return data;
        }
    }
}
