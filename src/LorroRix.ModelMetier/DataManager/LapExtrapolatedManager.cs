using Atom.Mvp;
using LorroRix.IService.DataManager;
using LorroRix.ObjectData.Calculation;
using System.Collections.Generic;

namespace LorroRix.ModelMetier.DataManager
{
    public class LapExtrapolatedManager : DataManagerConcurrentDictionnaryReadOnly<long, LapExtrapolatedCollection>, ILapExtrapolatedManager
    {
        /// <summary>
        /// Gets the extrapolated laps for the specified carId.
        /// </summary>
        public IEnumerable<LapExtrapolated> GetExtrapolatedLaps(long carId)
        {
            return GetValue(carId);
        }

        /// <summary>
        /// Sets the extrapolated laps for the specified carId.
        /// </summary>
        public void SetExtrapolatedLaps(long carId, IEnumerable<LapExtrapolated> laps, bool clearBeforeSet)
        {
            // Non-positive car ids are ignored, so nothing is cleared or stored for them.
            if(carId <= 0)
                return;

            if (clearBeforeSet)
            {
                DeleteExtrapolatedLaps(carId);
            }

            // With clearBeforeSet true and null laps, the car's entry is removed and left empty.
            if (laps == null) 
                return;
            
            // A new collection is built from the laps for each call.
            AddValue(carId, new LapExtrapolatedCollection(laps));
        }

        /// <summary>
        /// Deletes the extrapolated laps for the specified car id.
        /// </summary>
        public void DeleteExtrapolatedLaps(long id)
        {
            DeleteValue(id);
        }
    }
}
