/*
 * Holds extrapolated laps per car id, with each car's laps kept as one collection that
 * SetExtrapolatedLaps replaces as a whole. Laps can then be looked up by car, session and lap
 * number.
 */
using System.Collections.Generic;
using System.Linq;
using Atom.Mvp;
using LorroRix.Client.IService.DataManager;
using LorroRix.ObjectData.Calculation;

namespace LorroRix.Client.ModelMetier.DataManager
{
  public class LapExtrapolatedManager : DataManagerConcurrentDictionnaryReadOnly<long, LapExtrapolatedCollection>,
    ILapExtrapolatedManager
  {
    public IList<LapExtrapolated> GetExtrapolatedLaps(long carId)
    {
      return GetValue(carId);
    }

    /// <summary>
    /// A linear search returns the first lap matching both lap number and session. It returns null
    /// when there is no match or the car is unknown.
    /// </summary>
    public LapExtrapolated GetExtrapolatedLapsByLapNumber(long carId, long sessionId, int lapNumber)
    {
      var data = GetValue(carId);
      if (data != null && data.Count > 0)
      {
        foreach (var extrapolatedLap in data)
        {
          if (extrapolatedLap.LapNumber == lapNumber && extrapolatedLap.SessionId == sessionId)
          {
            return extrapolatedLap;
          }
        }
      }

      return null;
    }

    public Dictionary<long, List<LapExtrapolated>> GetAllExtrapolatedLapsGroupByCar()
    {
      // The cast requires each stored collection to be usable as List<LapExtrapolated>.
      return _innerCollection.ToDictionary(x => x.Key, x => (List<LapExtrapolated>)x.Value);
    }


    public void SetExtrapolatedLaps(long carId, IEnumerable<LapExtrapolated> laps)
    {
      // Null laps or a carId of zero or below are ignored.
      if (laps == null || carId <= 0)
      {
        return;
      }

      AddValue(carId, new LapExtrapolatedCollection(laps));
    }

    public void DeleteExtrapolatedLaps(long id)
    {
      DeleteValue(id);
    }

    public IEnumerable<long> GetAllExtrapolatedCars()
    {
      // ToList returns a snapshot of the car ids.
      return _innerCollection.Keys.ToList();
    }
  }
}
