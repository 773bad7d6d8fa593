/*
 * Stores a race items view's grid layout bytes and two column widths. Clone copies the widths by
 * value and duplicates the layout into its own array, so no buffer is shared between the
 * instances.
 */
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class ViewRaceItemsPersistenceData : AtomPersistenceData
    {
        private byte[] _dataGridLayout;
        /// <summary>
        /// These plain doubles start at zero, and this class does not check them for range.
        /// </summary>
        private double _gridControlColWidth;
        private double _propGridColWidth;

        public ViewRaceItemsPersistenceData() { }

        public byte[] DataGridLayout
        {
            get { return _dataGridLayout; }
            set { _dataGridLayout = value; }
        }

        public double GridControlColWidth
        {
            get { return _gridControlColWidth; }
            set { _gridControlColWidth = value; }
        }

        public double PropGridColWidth
        {
            get { return _propGridColWidth; }
            set { _propGridColWidth = value; }
        }

        public override object Clone()
        {
            ViewRaceItemsPersistenceData data = new ViewRaceItemsPersistenceData();

            // Both doubles are value types, so direct assignment fully separates the clone's
            // widths from the original.
            data._gridControlColWidth = _gridControlColWidth;
            data._propGridColWidth = _propGridColWidth;

            // The layout bytes are copied into a new array when present; null is carried over as
            // null.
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
