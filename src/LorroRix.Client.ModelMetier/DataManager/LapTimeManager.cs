/*
 * Keeps lap times in a hierarchical concurrent dictionary where each lap is keyed by its Id and
 * car id is the parent key. Queries and deletes by car go through the base class's parent lookup,
 * which can take an optional predicate. Queries and deletes by session instead scan every stored
 * value and compare SessionId, because the session is not the parent key. SetLapTime stores each
 * lap under item.Id, the same key that GetLapTime and DeleteLapTime expect.
 */
using System;
using System.Collections.Generic;

using Atom.Mvp;

using LorroRix.Client.IService.DataManager;

using LorroRix.ObjectData;

namespace LorroRix.Client.ModelMetier.DataManager
{
    public class LapTimeManager : DataManagerHierarchicalConcurrentDictionnaryReadOnly<long, long, LapTime>, ILapTimeManager
    {
        #region Constructors

        public LapTimeManager()
            : base()
        {
        }

        #endregion

        #region Methods

        public IEnumerable<LapTime> GetAllLapTimeByCar(long carId)
        {
            return GetValueByParent(carId);
        }

        /// <summary>
        /// The predicate is chosen once, so the per-item test has no branch. Both comparisons are
        /// strict, so a lap whose RaceTime equals raceTimeFilter is always excluded. With a filter
        /// of 300, a lap at 300 is dropped, a lap at 299.5 is kept by default, and a lap at 300.5
        /// is kept when raceTimeFilterGreaterThan is true. Laps the same car drove in other
        /// sessions are dropped too.
        /// </summary>
        public IEnumerable<LapTime> GetAllLapTimeByCarFilteredByRaceTime(long carId, long sessionId, double raceTimeFilter, bool raceTimeFilterGreaterThan = false)
        {
            Func<LapTime, bool> f = raceTimeFilterGreaterThan ?
                d => d.SessionId == sessionId && d.RaceTime > raceTimeFilter :
                d => d.SessionId == sessionId && d.RaceTime < raceTimeFilter;

            return GetValueByParent(carId, f);
        }

        /// <summary>
        /// This scans all values, so its cost grows with every lap stored. An id of zero or below
        /// returns an empty list, never null.
        /// </summary>
        public IEnumerable<LapTime> GetLapTimeBySession(long sessionId)
        {
            List<LapTime> result = new List<LapTime>();

            if (sessionId <= 0)
            {
                // Pas de session en cours
                return result;
            }

            foreach (LapTime obj in Values)
            {
                if (obj.SessionId == sessionId)
                {
                    result.Add(obj);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first lap the car has for that session and lap number, or null when none
        /// matches. When several match, the order of GetValueByParent's result decides which one
        /// comes back.
        /// </summary>
        public LapTime GetAllLapTimeByCarSessionLapNumber(long carId, long sessionId, int lapNumber)
        {
            IList<LapTime> lapTimes = GetValueByParent(carId, ld => ld.SessionId == sessionId && ld.LapNumber == lapNumber);

            if (lapTimes != null && lapTimes.Count >= 1)
            {
                return lapTimes[0];
            }

            return null;
        }
        /// <summary>
        /// A null or empty lapNumbers gives null rather than an empty sequence, so callers must
        /// check for null.
        /// </summary>
        public IEnumerable<LapTime> GetAllLapTimeByCarSessionLapNumbers(long carId, long sessionId, IList<int> lapNumbers, double racetimeFilter)
        {
            if (lapNumbers == null || lapNumbers.Count == 0)
            {
                return null;
            }

            // Only finished laps of the session whose number is in the list and whose race time is
            // up to and including the race time filter are returned.
            return GetValueByParent(carId, ld => ld.SessionId == sessionId && lapNumbers.Contains(ld.LapNumber) && !ld.IsInProgress && ld.RaceTime <= racetimeFilter);
        }

        public LapTime GetLapTime(long id)
        {
            return GetValue(id);
        }

        public void SetLapTime(LapTime item)
        {
            if (item == null)
            {
                return;
            }
            AddValue(item.Id, item);
        }

        public void DeleteLapTime(long id)
        {
            DeleteValue(id);
        }

        public void DeleteLapTimeByCar(long carId)
        {
            DeleteByParent(carId);
        }

        public void DeleteLapTimeBySession(long sessionId)
        {
            if (sessionId <= 0)
            {
                // Pas de session en cours
                return;
            }

            // Each matching lap is removed by its Id through DeleteLapTime, one call per lap.
            foreach (LapTime obj in Values)
            {
                if (obj.SessionId == sessionId)
                {
                    DeleteLapTime(obj.Id);
                }
            }
        }

        public bool HasLaptimes(long carId)
        {
            return HasDataByParent(carId);
        }

        #endregion
    }
}
