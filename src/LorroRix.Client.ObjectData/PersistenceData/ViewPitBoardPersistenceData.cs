/*
 * Persistence object for the pit board view; it holds no state, so Clone just returns a new empty
 * instance.
 */
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class ViewPitBoardPersistenceData : AtomPersistenceData
    {
        public ViewPitBoardPersistenceData() { }

        public override object Clone()
        {
            return new ViewPitBoardPersistenceData();
        }
    }
}
