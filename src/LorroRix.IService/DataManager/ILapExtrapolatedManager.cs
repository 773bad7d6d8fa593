/*
 * Declares a store of extrapolated laps keyed by car id: read, write with an optional clear
 * beforehand, delete by id, and clear all.
 */
using System.Collections.Generic;
using LorroRix.ObjectData.Calculation;

namespace LorroRix.IService.DataManager
{
    public interface ILapExtrapolatedManager
    {
        IEnumerable<LapExtrapolated> GetExtrapolatedLaps(long carId);

        void SetExtrapolatedLaps(long carId, IEnumerable<LapExtrapolated> laps, bool clearBeforeSet);

        void DeleteExtrapolatedLaps(long id);

        void Clear();
    }
}
