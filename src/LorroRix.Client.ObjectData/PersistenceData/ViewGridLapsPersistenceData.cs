/*
 * Stores the layout bytes and the selected layout Guid of a lap grid view. Clone copies the Guid
 * by value and gives the clone its own byte array.
 */
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class ViewGridLapsPersistenceData : AtomPersistenceData
    {
        private byte[] _dataGridLayout;
        private Guid _selectedGridLayout = new Guid();

        public ViewGridLapsPersistenceData() { }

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
            // Reading through the SelectedGridLayout property gives the same value as reading the
            // field, because its getter only returns the field.
            ViewGridLapsPersistenceData data = new ViewGridLapsPersistenceData()
            {
                _selectedGridLayout = SelectedGridLayout,
            };

            // A new buffer keeps the clone's layout bytes independent of the original, and a null
            // layout is preserved as null.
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
