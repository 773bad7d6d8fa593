/*
 * Keeps a media control view's grid layout bytes. Clone duplicates them into a separate array, and
 * a missing layout stays null.
 */
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class ViewMediaControlPersistenceData : AtomPersistenceData
    {
        private byte[] _dataGridLayout;

        public ViewMediaControlPersistenceData() { }

        public byte[] DataGridLayout
        {
            get { return _dataGridLayout; }
            set { _dataGridLayout = value; }
        }

        public override object Clone()
        {
            ViewMediaControlPersistenceData data = new ViewMediaControlPersistenceData();

            // A same-length array filled by Array.Copy gives the clone its own layout bytes,
            // independent of the source.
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
