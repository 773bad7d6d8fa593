/*
 * Stores laps keyed by lap id and lists one car's laps within one session, ordered by lap number.
 */
using LorroRix.Client.WebApiProxy;
using System.Collections.Generic;
using Atom.Office.AddIn.DataManager;

namespace LorroRix.Addin.DataManager
{
    public class LapDataManager : SimpleDataManager<long, Lap>
    {
        public LapDataManager() : base((l) => l.LapId.Value)
        {
        }

        public IEnumerable<Lap> GetLaps(long carId, long sessionId)
        {
            List<Lap> laps = new List<Lap>();
            // Only the car id is range-checked; the session id is matched exactly as given.
            if (carId <= 0) return laps;

            lock (Lock)
            {
                foreach (var i in  Values.Values)
                {
                    if (i.CarId == carId && i.SessionId == sessionId)
                    {
                        laps.Add(i);
                    }
                }
            }
            
            // Laps with equal lap numbers keep no fixed order because the comparer never yields 0.
            laps.Sort((x, y) => (x.LapNumber < y.LapNumber)?-1: 1);
            return laps;
        }
    }
}
