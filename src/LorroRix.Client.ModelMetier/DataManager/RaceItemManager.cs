/*
 * Stores race items in a hierarchical concurrent dictionary keyed by Id, with session id as the
 * parent key. The race start item of a session is found by filtering that session's items on
 * ItemType.
 */
using System.Collections.Generic;

using Atom.Mvp;

using LorroRix.Client.IService.DataManager;

using LorroRix.ObjectData;

namespace LorroRix.Client.ModelMetier.DataManager
{
    public class RaceItemManager : DataManagerHierarchicalConcurrentDictionnaryReadOnly<long, long, RaceItem>, IRaceItemManager
    {
        #region Constructors

        public RaceItemManager()
            : base()
        {
        }

        #endregion

        #region Methods

        public IEnumerable<RaceItem> GetAllRaceItemBySession(long sessionId)
        {
            return GetValueByParent(sessionId);
        }

        public RaceItem GetRaceItem(long id)
        {
            return GetValue(id);
        }

        public RaceItem GetRaceStartItem(long sessionId)
        {
            // Returns the first RaceStart item of the session, or null if there is none. If a
            // session holds several, the order GetValueByParent gives decides which one is
            // returned.
            IList<RaceItem> raceItems = GetValueByParent(sessionId, ri => ri.ItemType == LorroRix.StaticData.ItemType.RaceStart);
            if (raceItems != null && raceItems.Count > 0)
            {
                return raceItems[0];
            }
            return null;
        }

        public void SetRaceItem(RaceItem item)
        {
            // Null items are skipped without error.
            if (item == null) 
            {
                return;
            }
            AddValue(item.Id, item);
        }

        public void DeleteRaceItem(long id)
        {
            DeleteValue(id);
        }

        public void DeleteRaceItemBySession(long sessionId)
        {
            DeleteByParent(sessionId);
        }

        #endregion
    }
}
