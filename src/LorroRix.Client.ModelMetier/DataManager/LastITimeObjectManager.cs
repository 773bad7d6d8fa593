/*
 * Keeps one time object per car id, chosen by comparing RaceTime against a race time filter that
 * is passed with each update. Reads return whatever the last accepted update stored.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using LorroRix.Client.IService.DataManager;
using LorroRix.ObjectData;

namespace LorroRix.Client.ModelMetier.DataManager
{
    public sealed class LastITimeObjectManager : ConcurrentDictionary<long, LorroRix.ObjectData.Types.ITimeObject>, ILastITimeObjectManager
    {
        public LastITimeObjectManager()
            : base()
        {

        }

        #region ILastITimeObjectManager Membres 

        public IEnumerable<LorroRix.ObjectData.Types.ITimeObject> GetAllITimeObjects()
        {
            return Values == null ? Enumerable.Empty<LorroRix.ObjectData.Types.ITimeObject>() : Values;
        }

        public LorroRix.ObjectData.Types.ITimeObject GetLastITimeObject(long carId)
        {
            LorroRix.ObjectData.Types.ITimeObject lastITimeObject = null;
            TryGetValue(carId, out lastITimeObject);
            return lastITimeObject;
        }

        public void SetLastITimeObject(LorroRix.ObjectData.Types.ITimeObject item, double currentRacetimeFilter)
        {
            if (item == null)
            {
                return;
            }

            // Items later than the filter are never stored, even when the car has no entry yet.
            if (item.RaceTime > currentRacetimeFilter)
            {
                return;
            }

            LorroRix.ObjectData.Types.ITimeObject existing = null;
            if (TryGetValue(item.CarId, out existing))
            {
                // A stored object that lies past the filter is always replaced by the in-range
                // item. Otherwise the item wins only if it is not earlier than the stored one.
                // With filter 100: stored 120 and new 90 gives 90; stored 80 and new 90 gives 90;
                // stored 95 and new 90 keeps 95.
                if (existing.RaceTime > currentRacetimeFilter)
                {
                    TryUpdate(item.CarId, item, existing);
                }
                else
                {
                    if (existing.RaceTime <= item.RaceTime)
                    {
                        TryUpdate(item.CarId, item, existing);
                    }
                }

            }
            else
            {
                TryAdd(item.CarId, item);
            }
        }

        public void DeleteITimeObject(long carId)
        {
            // Car ids of zero or below are ignored.
            if (carId <= 0)
            {
                return;
            }

            LorroRix.ObjectData.Types.ITimeObject removed;
            TryRemove(carId, out removed);
        }

        #endregion
    }
}
