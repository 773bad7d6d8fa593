/*
 * Stores race messages in a hierarchical concurrent dictionary keyed by message Id, with session
 * id as the parent key used to list a session's messages and to delete them in bulk.
 */
using System.Collections.Generic;

using Atom.Mvp;

using LorroRix.Client.IService.DataManager;

using LorroRix.ObjectData;

namespace LorroRix.Client.ModelMetier.DataManager
{
    public class RaceMessageManager : DataManagerHierarchicalConcurrentDictionnaryReadOnly<long, long, RaceMessage>, IRaceMessageManager
    {
        #region Constructors

        public RaceMessageManager()
            : base()
        {
        }

        #endregion

        #region Methods

        public IEnumerable<RaceMessage> GetAllRaceMessageBySession(long sessionId)
        {
            return GetValueByParent(sessionId);
        }

        public RaceMessage GetRaceMessage(long id)
        {
            return GetValue(id);
        }

        public void SetRaceMessage(RaceMessage item)
        {
            // A null message is ignored, leaving the store unchanged.
            if (item == null)
            {
                return;
            }
            AddValue(item.Id, item);
        }

        public void DeleteRaceMessage(long id)
        {
            DeleteValue(id);
        }

        public void DeleteRaceMessageBySession(long sessionId)
        {
            // Hands the whole session removal to DeleteByParent, unlike DeleteRaceMessage, which
            // removes one message by Id.
            DeleteByParent(sessionId);
        }

        #endregion
    }
}
