/*
 * Stores SpeedAc records in a hierarchical concurrent dictionary keyed by Id, with car id as the
 * parent key. Queries and deletes by car use the parent lookup. Queries and deletes by session
 * scan all values and compare SessionId, because the session is not the parent key.
 */
using System.Collections.Generic;

using Atom.Mvp;

using LorroRix.Client.IService.DataManager;

using LorroRix.ObjectData;

namespace LorroRix.Client.ModelMetier.DataManager
{
    public class SpeedAcManager : DataManagerHierarchicalConcurrentDictionnaryReadOnly<long, long, SpeedAc>, ISpeedAcManager
    {
        #region Constructors

        public SpeedAcManager()
            : base()
        {
        }

        #endregion

        #region Methods

        public IEnumerable<SpeedAc> GetAllSpeedAcByCar(long carId)
        {
            return GetValueByParent(carId);
        }

        public IEnumerable<SpeedAc> GetAllSpeedAcBySession(long sessionId)
        {
            List<SpeedAc> result = new List<SpeedAc>();

            // A session id of zero or below gives an empty list without scanning.
            if (sessionId <= 0)
            {
                // Pas de session en cours
                return result;
            }

            foreach (SpeedAc obj in Values)
            {
                if (obj.SessionId == sessionId)
                {
                    result.Add(obj);
                }
            }

            return result;
        }

        public SpeedAc GetSpeedAc(long id)
        {
            return GetValue(id);
        }

        public void SetSpeedAc(SpeedAc item)
        {
            if (item == null)
            {
                return;
            }
            AddValue(item.Id, item);
        }

        public void DeleteSpeedAc(long id)
        {
            DeleteValue(id);
        }

        public void DeleteSpeedAcByCar(long carId)
        {
            DeleteByParent(carId);
        }

        public void DeleteSpeedAcBySession(long sessionId)
        {
            if (sessionId <= 0)
            {
                // Pas de session en cours
                return;
            }

            // Each match is removed by its Id through DeleteSpeedAc, one call per record. Session
            // ids of zero or below skip the scan entirely.
            foreach (SpeedAc obj in Values)
            {
                if (obj.SessionId == sessionId)
                {
                    DeleteSpeedAc(obj.Id);
                }
            }
        }

        #endregion
    }
}
