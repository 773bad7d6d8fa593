/*
 * Stores car results keyed by car id, which allows one entry per car regardless of session.
 * GetCarResults lists one session's results in rank order.
 */
using LorroRix.Client.WebApiProxy;
using System.Collections.Generic;
using Atom.Office.AddIn.DataManager;

namespace LorroRix.Addin.DataManager
{
    public class CarResultDataManager : SimpleDataManager<long, CarResult>
    {
        public CarResultDataManager() : base((l) => l.CarId.Value)
        {
        }

        public IEnumerable<CarResult> GetCarResults(long sessionId)
        {
            List<CarResult> carResults =new List<CarResult>();
            // A non-positive session id returns an empty list without locking.
            if (sessionId <= 0) return carResults;
            lock (Lock)
            {
                foreach (var i in Values.Values)
                {
                    if (i.SessionId == sessionId)
                    {
                        carResults.Add(i);
                    }
                }
            }
            
            // Results are sorted by ascending rank. Ties get no fixed order because the comparer
            // never returns 0.
            carResults.Sort((x, y) =>  (x.Rank<y.Rank?-1:1));
            return carResults;
        }
    }
}
