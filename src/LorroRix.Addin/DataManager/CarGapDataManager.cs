/*
 * Stores car gaps keyed by car id and lap number, so car 12 on lap 3 gets the key "12#3" whatever
 * its session.
 */
using LorroRix.Client.WebApiProxy;
using System.Collections.Generic;
using Atom.Office.AddIn.DataManager;

namespace LorroRix.Addin.DataManager
{
    public class CarGapDataManager : SimpleDataManager<string, CarGap>
    {
        public CarGapDataManager() : base((l) => $"{l.CarId}#{l.LapNumber}")
        {
        }

        public IEnumerable<CarGap> GetCarGaps(long sessionId)
        {
            List<CarGap> gaps = new List<CarGap>();
            // Any session id, including 0, is matched exactly as given.
            lock (Lock)
            {
                foreach (var i in Values.Values)
                {
                    if (i.SessionId == sessionId)
                    {
                        gaps.Add(i);
                    }
                }
            }
            // Sorts by lap only, so gaps of different cars interleave. The comparer never returns
            // 0, so equal laps land in no fixed order.
            gaps.Sort((x, y) => (x.LapNumber < y.LapNumber) ? -1 : 1);
            return gaps;
        }
    }
}
