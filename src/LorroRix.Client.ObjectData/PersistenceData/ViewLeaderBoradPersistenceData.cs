/*
 * Persists a leaderboard view's grid layout as a byte array. Clone gives the copy an independent
 * array holding the same bytes, or null when none is stored.
 */
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class ViewLeaderBoradPersistenceData : AtomPersistenceData
    {
        private byte[] _dataGridLayout;

        public ViewLeaderBoradPersistenceData() { }

        public byte[] DataGridLayout
        {
            get { return _dataGridLayout; }
            set { _dataGridLayout = value; }
        }

        public override object Clone()
        {
            ViewLeaderBoradPersistenceData data = new ViewLeaderBoradPersistenceData();

            // Without a new array, both instances would point at one buffer, and a change made
            // through one would show in the other.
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
