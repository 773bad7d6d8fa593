/*
 * Persists only a grid layout as a byte array. Clone gives the copy its own array of the same
 * bytes, or null when no layout is stored.
 */
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class ViewLapDetailPersistenceData : AtomPersistenceData
    {
        private byte[] _dataGridLayout;

        public ViewLapDetailPersistenceData() { }

        public byte[] DataGridLayout
        {
            get { return _dataGridLayout; }
            set { _dataGridLayout = value; }
        }

        public override object Clone()
        {
            ViewLapDetailPersistenceData data = new ViewLapDetailPersistenceData();

            // Copying the bytes into a new array means that changes to one instance's layout
            // cannot appear in the other.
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
