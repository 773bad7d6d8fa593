/*
 * Holds a race messages view's grid layout as bytes. Clone gives the new instance its own copy of
 * the array, or null if there is none.
 */
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class ViewRaceMessagesPersistenceData : AtomPersistenceData
    {
        private byte[] _dataGridLayout;

        public ViewRaceMessagesPersistenceData() { }

        public byte[] DataGridLayout
        {
            get { return _dataGridLayout; }
            set { _dataGridLayout = value; }
        }

        public override object Clone()
        {
            ViewRaceMessagesPersistenceData data = new ViewRaceMessagesPersistenceData();

            // Allocating a separate array keeps edits to the clone's layout from reaching the
            // original's buffer.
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
