/*
 * Saves the stint graph settings as a data contract. They cover the selected cars, the value type,
 * the last X scale and three display switches. Each value sits in a private field behind a plain
 * property, and DataContextId names the matching data source builder. Clone copies the fields into
 * a new instance. The car array gets its own copy, while the string, the nullable number and the
 * booleans are assigned as they are.
 */
using System.Runtime.Serialization;
using LorroRix.Client.ObjectData.Interfaces;


namespace LorroRix.Client.ObjectData.PersistenceData.Reports
{
    [System.Serializable]
    [DataContract]
    public class StintGraphDataContextPersistenceData : DataContextPersistenceDataBase
    {
        /// <summary>
        /// Null and empty selections stay distinct through Clone.
        /// </summary>
        private string[] _selectedCars;
        private string _selectedValueType;
        private double? _xLastScale;
        private bool _showGlobalCarSelection;
        private bool _rangeManualEnabled;
        private bool _showWatchedOnly;

        public StintGraphDataContextPersistenceData()
            : base()
        {

        }

        public override string DataContextId => "StintGraphDataSourceBuilder";

        /// <summary>
        /// DataMember orders run from 1 to 6. A new member should take 7 or higher so the existing
        /// ones keep their order.
        /// </summary>
        [DataMember(Order = 1)]
        public string[] SelectedCars
        {
            get { return _selectedCars; }
            set { _selectedCars = value; }
        }

        [DataMember(Order = 2)]
        public string SelectedValueType
        {
            get { return _selectedValueType; }
            set { _selectedValueType = value; }
        }

        [DataMember(Order = 3)]
        public double? XLastScale
        {
            get { return _xLastScale; }
            set { _xLastScale = value; }
        }

        [DataMember(Order = 4)]
        public bool ShowGlobalCarSelection
        {
            get { return _showGlobalCarSelection; }
            set { _showGlobalCarSelection = value; }
        }

        [DataMember(Order = 5)]
        public bool RangeManualEnabled
        {
            get { return _rangeManualEnabled; }
            set { _rangeManualEnabled = value; }
        }

        [DataMember(Order = 6)]
        public bool ShowWatchedOnly
        {
            get { return _showWatchedOnly; }
            set { _showWatchedOnly = value; }
        }



        /// <summary>
        /// Every serialized field must be copied here by hand; a field added later but left out of
        /// this method is lost in the clone.
        /// </summary>
        public override object Clone()
        {
            var dataContext = new StintGraphDataContextPersistenceData();

            // A fresh array of the same length is filled, so changing the clone's car selection
            // leaves the original untouched. A null array stays null.
            if (_selectedCars != null)
            {
                dataContext._selectedCars = new string[_selectedCars.Length];
                System.Array.Copy(_selectedCars, dataContext._selectedCars, _selectedCars.Length);
            }
            else
            {
                dataContext._selectedCars = null;
            }

            // String.Clone returns the same instance, and the null-conditional keeps a null value
            // type null.
            dataContext._selectedValueType = (string)_selectedValueType?.Clone();
            dataContext._xLastScale = _xLastScale;
            dataContext._showGlobalCarSelection = _showGlobalCarSelection;
            dataContext._rangeManualEnabled = _rangeManualEnabled;
            dataContext._showWatchedOnly = _showWatchedOnly;

            return dataContext;
        }
    }
}
