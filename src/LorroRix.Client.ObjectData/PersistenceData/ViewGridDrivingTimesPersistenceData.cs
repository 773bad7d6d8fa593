/*
 * Saves a grid view's layout bytes and the Guid of its chosen layout. Clone copies the Guid by
 * value and copies the bytes into a new buffer, so the two instances never share layout data.
 */
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class ViewGridDrivingTimesPersistenceData : AtomPersistenceData
    {
        private byte[] _dataGridLayout;
        private Guid _selectedGridLayout = new Guid();

        public ViewGridDrivingTimesPersistenceData() { }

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
            ViewGridDrivingTimesPersistenceData data = new ViewGridDrivingTimesPersistenceData()
            {
                _selectedGridLayout = _selectedGridLayout,
            };

            // A null layout stays null in the clone. Otherwise a new array of the same length
            // receives every byte.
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
