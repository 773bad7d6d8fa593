/*
 * Holds the saved settings of a gap graph report data context as a data contract: the car
 * selection, the reference car and lap time, the axis scales and the display switches. The members
 * are written in the fixed Order 1 to 11. The constructor sets nothing, so every field starts at
 * its type default, which is null for the nullable values and the string fields and false for the
 * booleans. Clone produces a separate instance with a new array for the selected cars. All other
 * fields are copied directly, and the nullable numbers, the TimeSpan and the booleans are copied
 * by value.
 */
using System.Runtime.Serialization;

namespace LorroRix.Client.ObjectData.PersistenceData.Reports
{
    [Serializable]
    [DataContract]
    public class GapGraphDataContextPersistenceData : DataContextPersistenceDataBase
    {
        /// <summary>
        /// Null means that no car selection is stored. Clone keeps null as null and does not turn
        /// it into an empty array.
        /// </summary>
        private string[] _selectedCars;
        private string _selectedRefCar;
        /// <summary>
        /// This setting is a nullable TimeSpan here, while the view-level gap graph data stores the
        /// same setting as a nullable decimal.
        /// </summary>
        private TimeSpan? _selectedRefLaptime;
        private double? _xLastScale;
        private double? _minYScale;
        private double? _maxYScale;
        private bool _showGlobalCarSelection;
        private bool _rangeManualEnabled;
        private bool _showWatchedOnly;
        private bool _showExtrapolated;
        private bool _showGhosts;

        public GapGraphDataContextPersistenceData()
        {
        }

        /// <summary>
        /// Constant key for this data-context type; every instance returns the same literal.
        /// </summary>
        public override string DataContextId => "GapGraphDataSourceBuilder";

        /// <summary>
        /// The Order values fix the sequence in which DataContractSerializer writes and reads the
        /// members. Renumbering them changes the serialized layout.
        /// </summary>
        [DataMember(Order = 1)]
        public string[] SelectedCars
        {
            get { return _selectedCars; }
            set { _selectedCars = value; }
        }

        [DataMember(Order = 2)]
        public string SelectedRefCar
        {
            get { return _selectedRefCar; }
            set { _selectedRefCar = value; }
        }

        [DataMember(Order = 3)]
        public TimeSpan? SelectedRefLaptime
        {
            get { return _selectedRefLaptime; }
            set { _selectedRefLaptime = value; }
        }

        [DataMember(Order = 4)]
        public double? XLastScale
        {
            get { return _xLastScale; }
            set { _xLastScale = value; }
        }

        [DataMember(Order = 5)]
        public double? MinYScale
        {
            get { return _minYScale; }
            set { _minYScale = value; }
        }

        [DataMember(Order = 6)]
        public double? MaxYScale
        {
            get { return _maxYScale; }
            set { _maxYScale = value; }
        }

        [DataMember(Order = 7)]
        public bool ShowGlobalCarSelection
        {
            get { return _showGlobalCarSelection; }
            set { _showGlobalCarSelection = value; }
        }

        [DataMember(Order = 8)]
        public bool RangeManualEnabled
        {
            get { return _rangeManualEnabled; }
            set { _rangeManualEnabled = value; }
        }

        [DataMember(Order = 9)]
        public bool ShowWatchedOnly
        {
            get { return _showWatchedOnly; }
            set { _showWatchedOnly = value; }
        }

        [DataMember(Order = 10)]
        public bool ShowExtrapolated
        {
            get { return _showExtrapolated; }
            set { _showExtrapolated = value; }
        }

        [DataMember(Order = 11)]
        public bool ShowGhosts
        {
            get { return _showGhosts; }
            set { _showGhosts = value; }
        }

        public override object Clone()
        {
            GapGraphDataContextPersistenceData data = new GapGraphDataContextPersistenceData();

            // A new array of the same length means that adding or replacing entries in the clone
            // leaves the original untouched. The strings inside are shared, which has no effect on
            // either instance because strings are immutable.
            if (_selectedCars != null)
            {
                data._selectedCars = new string[_selectedCars.Length];
                Array.Copy(_selectedCars, data._selectedCars, _selectedCars.Length);
            }
            else
            {
                data._selectedCars = null;
            }

            // String.Clone returns the same instance, so this is in effect a reference copy. The
            // ?. operator keeps a null reference car null.
            data._selectedRefCar = (string)_selectedRefCar?.Clone();
            data._selectedRefLaptime = _selectedRefLaptime;
            data._xLastScale = _xLastScale;
            data._minYScale = _minYScale;
            data._maxYScale = _maxYScale;
            data._showGlobalCarSelection = _showGlobalCarSelection;
            data._rangeManualEnabled = _rangeManualEnabled;
            data._showWatchedOnly = _showWatchedOnly;
            data._showExtrapolated = _showExtrapolated;
            data._showGhosts = _showGhosts;

            return data;
        }
    }
}
