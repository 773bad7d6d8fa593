/*
 * Persists a strategy view's grid layout as a byte array. Clone copies the bytes into a new array,
 * or keeps null when no layout is stored.
 */
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class ViewStrategyPersistenceData : AtomPersistenceData
    {
        private byte[] _dataGridLayout;

        public ViewStrategyPersistenceData() { }

        public byte[] DataGridLayout
        {
            get { return _dataGridLayout; }
            set { _dataGridLayout = value; }
        }

        public override object Clone()
        {
            ViewStrategyPersistenceData data = new ViewStrategyPersistenceData();

            // The separate buffer ensures that a change to one instance's layout bytes does not
            // appear in the other.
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
