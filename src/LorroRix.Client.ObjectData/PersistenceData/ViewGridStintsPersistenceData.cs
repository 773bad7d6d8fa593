/*
 * Persists a stint grid view's layout as raw bytes together with the Guid of its selected layout.
 * Clone copies the Guid and duplicates the bytes into a fresh array.
 */
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class ViewGridStintsPersistenceData : AtomPersistenceData

    {
        private byte[] _dataGridLayout;
        private Guid _selectedGridLayout = new Guid();

        public ViewGridStintsPersistenceData() { }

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
            ViewGridStintsPersistenceData data = new ViewGridStintsPersistenceData()
            {
                _selectedGridLayout = _selectedGridLayout,
            };

            // If no layout is stored, the clone also holds null. Otherwise it gets an equal-length
            // array with every byte copied across.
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
