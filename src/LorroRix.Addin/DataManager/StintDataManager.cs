/*
 * Stores stints keyed by session, car and stint number, so session 5, car 12, stint 2 becomes
 * "5#12#2". GetStints lists one car's stints within one session, ordered by stint number.
 */
using LorroRix.Client.WebApiProxy;
using System.Collections.Generic;
using Atom.Office.AddIn.DataManager;

namespace LorroRix.Addin.DataManager
{
    public class StintDataManager : SimpleDataManager<string, Stint>
    {
        public StintDataManager() : base((l) => $"{l.SessionId.Value}#{l.CarId.Value}#{l.StintNumber.Value}")
        {
        }

        public IEnumerable<Stint> GetStints(long carId, long sessionId)
        {
            List<Stint> stints = new List<Stint>();
            // A non-positive car id returns an empty list without locking.
            if (carId <= 0) return stints;

            lock (Lock)
            {
                foreach (var i in  Values.Values)
                {
                    if (i.CarId == carId && i.SessionId == sessionId)
                    {
                        stints.Add(i);
                    }
                }
            }
            
            // Stints with equal numbers get no fixed order because the comparer never returns 0.
            stints.Sort((x, y) => (x.StintNumber < y.StintNumber)?-1: 1);
            return stints;
        }
    }
}
