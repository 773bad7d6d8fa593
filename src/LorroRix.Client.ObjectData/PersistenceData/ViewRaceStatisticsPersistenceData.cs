/*
 * Saves a race statistics grid's layout bytes and the Guid of its selected layout. Clone copies
 * the Guid by value and gives the clone its own copy of the byte array.
 */
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class ViewRaceStatisticsPersistenceData : AtomPersistenceData
    {
        private byte[] _dataGridLayout;
        private Guid _selectedGridLayout = new Guid();

        public ViewRaceStatisticsPersistenceData() { }

        public byte[] DataGridLayout
        {
            get { return _dataGridLayout; }
            set { _dataGridLayout = value; }
        }

        public Guid SelectedGridLayout
        {
            get { return _selectedGridLayout; }
            set { _selectedGridLayout = value; }
        }

        public override object Clone()
        {
            // The object initializer sets the private field directly, which is allowed because the
            // code runs inside the same class.
            ViewRaceStatisticsPersistenceData data = new ViewRaceStatisticsPersistenceData()
            {
                _selectedGridLayout = _selectedGridLayout,
            };

            // A null layout remains null. Otherwise every byte is copied into a new array of equal
            // length.
            if (_dataGridLayout != null)
            {
                data._dataGridLayout = new byte[_dataGridLayout.Length];
                Array.Copy(_dataGridLayout, data._dataGridLayout, _dataGridLayout.Length);
            }
            else
            {
                data._dataGridLayout = null;
            }

            return data;
        }
    }
}
