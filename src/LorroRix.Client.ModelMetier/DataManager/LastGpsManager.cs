/*
 * Holds the latest GPS fix for each car in a ConcurrentDictionary keyed by CarId, so a car has at
 * most one entry and each new fix replaces the old one.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

using LorroRix.Client.IService.DataManager;
using LorroRix.ObjectData;

namespace LorroRix.Client.ModelMetier.DataManager
{
    public sealed class LastGpsManager : ConcurrentDictionary<long, Gps>, ILastGpsManager
    {
        public LastGpsManager() : base()
        {

        }

        #region ILastGpsManager Membres 

        public IEnumerable<Gps> GetAllGps()
        {
            return Values == null ? Enumerable.Empty<Gps>() : Values;
        }

        public Gps GetLastGps(long carId)
        {
            Gps lastGps;
            TryGetValue(carId, out lastGps);
            return lastGps;
        }

        public void SetLastGps(Gps item)
        {
            if (item == null)
            {
                return;
            }

            Gps existing;
            // TryUpdate replaces the entry only if it still holds the value just read, and
            // otherwise leaves it as it is. TryAdd likewise does nothing if an entry for the car
            // appeared meanwhile.
            if (TryGetValue(item.CarId, out existing))
            {
                TryUpdate(item.CarId, item, existing);
            }
            else
            {
                TryAdd(item.CarId, item);
            }
        }

        public void DeleteGps(long carId)
        {
            // Car ids of zero or below are ignored without touching the dictionary.
            if (carId <= 0)
            {
                return;
            }

            Gps removed;
            TryRemove(carId, out removed);
        }

        #endregion
    }
}
