/*
 * Keeps one process-wide store of lap records that is indexed both by car and by lap number.
 * Callers can fetch a single lap, every lap of a car in lap order, a car's laps for one driver, or
 * every car's record for one lap. SetValue is the only writer, and it updates both indexes under
 * the same static lock that guards reads, Clear and singleton creation.
 */
using NLog;
using LorroRix.StrategyEngine.ISe.Model;
using System.Collections.Generic;

namespace LorroRix.StrategyEngine.Core
{
    public class ManagerLap
    {
        private static ManagerLap _instance;
        /// <summary>
        /// Maps a car id to that car's laps; the inner SortedDictionary keeps laps in ascending
        /// lap-number order, which is the order the per-car queries return.
        /// </summary>
        private readonly Dictionary<long, SortedDictionary<int, ISeLap>> _itemsByCar = new Dictionary<long, SortedDictionary<int, ISeLap>>();
        /// <summary>
        /// Holds the same records as the per-car index, but keyed by lap number first and then by
        /// car id.
        /// </summary>
        private readonly SortedDictionary<int, Dictionary<long, ISeLap>> _itemsByLap = new SortedDictionary<int, Dictionary<long, ISeLap>>();
        private static object _padlock = new object();

        private ManagerLap()
        {
            Logger = SeLogger.Instance.Logger;
        }

        public static ManagerLap Instance
        {
            get
            {
                // The lock is taken on every call, not only on the first, so two threads racing on
                // first access still end up sharing one instance.
                lock (_padlock)
                {
                    if (_instance == null)
                    {
                        _instance = new ManagerLap();
                    }
                }

                return _instance;
            }
        }

        protected ILogger Logger { get; private set; }

        /// <summary>
        /// Each record goes through SetValue, which locks once per record, so another thread may
        /// read between records and see a partly applied batch; a null sequence is ignored.
        /// </summary>
        public void SetValues(IEnumerable<ISeLap> newValues)
        {
            if (newValues != null)
            {
                foreach (var value in newValues)
                {
                    SetValue(value);
                }
            }
        }

        public void Clear()
        {
            lock (_padlock)
            {
                _itemsByCar.Clear();
                _itemsByLap.Clear();
            }
        }

        /// <summary>
        /// Returns null both when the car is unknown and when the car has no record for that lap.
        /// </summary>
        public ISeLap GetValue(long carId, int lapNumber)
        {
            lock (_padlock)
            {
                if (_itemsByCar.TryGetValue(carId, out SortedDictionary<int, ISeLap> collectionByLap))
                {
                    if (collectionByLap.TryGetValue(lapNumber, out ISeLap seLap))
                    {
                        return seLap;
                    }
                }
            }

            return null;
        }

        public IEnumerable<ISeLap> GetValues(long carId)
        {
            lock (_padlock)
            {
                if (_itemsByCar.TryGetValue(carId, out SortedDictionary<int, ISeLap> collection))
                {
                    // This is a copy taken inside the lock, so later changes by SetValue or Clear
                    // on another thread do not affect it.
                    return new List<ISeLap>(collection.Values);
                }
            }

            return null;
        }

        /// <summary>
        /// Walks the car's laps in ascending lap order and keeps those whose DriverId matches. An
        /// unknown car gives null, but a known car with no matching laps gives an empty list. For
        /// example, laps 1 to 3 with drivers 5, 6 and 5 give laps 1 and 3 for driverId 5.
        /// </summary>
        public IEnumerable<ISeLap> GetValues(long carId, long driverId)
        {
            lock (_padlock)
            {
                if (_itemsByCar.TryGetValue(carId, out SortedDictionary<int, ISeLap> collection))
                {
                    var values = collection.Values;

                    var newList = new List<ISeLap>();

                    foreach (var value in values)
                    {
                        if (value.DriverId == driverId)
                        {
                            newList.Add(value);
                        }
                    }

                    return newList;
                }
            }

            return null;
        }

        /// <summary>
        /// The inner dictionary is keyed by car id and is not sorted, so the cars in the returned
        /// list come in no defined order.
        /// </summary>
        public IEnumerable<ISeLap> GetValues(int lapNumber)
        {
            lock (_padlock)
            {
                if (_itemsByLap.TryGetValue(lapNumber, out Dictionary<long, ISeLap> collection))
                {
                    // Like the per-car lookup, this returns a copy and not the live collection.
                    return collection != null ? new List<ISeLap>(collection.Values) : null;
                }
            }

            return null;
        }

        public void SetValue(ISeLap newValue)
        {
            // Records that are null, have a CarId of zero or less, or have no CarNumber are
            // dropped silently and stored in neither index.
            if (newValue != null)
            {
                if (newValue.CarId > 0 && newValue.CarNumber != null)
                {
                    var carId = newValue.CarId;
                    var lapNumber = newValue.LapNumber;

                    lock (_padlock)
                    {
                        // A record for a car and lap that is already present replaces the old one,
                        // so the last write wins; setting car 7 lap 3 twice keeps only the second
                        // record.
                        if (_itemsByCar.TryGetValue(carId, out SortedDictionary<int, ISeLap> collectionByLap))
                        {
                            if (collectionByLap.ContainsKey(lapNumber))
                            {
                                collectionByLap[lapNumber] = newValue;
                            }
                            else
                            {
                                collectionByLap.Add(lapNumber, newValue);
                            }
                        }
                        else
                        {
                            collectionByLap = new SortedDictionary<int, ISeLap>();
                            collectionByLap.Add(lapNumber, newValue);
                            _itemsByCar.Add(carId, collectionByLap);
                        }

                        // Still inside the lock, the same record goes into the by-lap index, so
                        // both views change together.
                        if (_itemsByLap.TryGetValue(lapNumber, out Dictionary<long, ISeLap> collectionByCar))
                        {
                            if (collectionByCar.ContainsKey(carId))
                            {
                                collectionByCar[carId] = newValue;
                            }
                            else
                            {
                                collectionByCar.Add(carId, newValue);
                            }
                        }
                        else
                        {
                            collectionByCar = new Dictionary<long, ISeLap>();
                            collectionByCar.Add(carId, newValue);
                            _itemsByLap.Add(lapNumber, collectionByCar);
                        }
                    }
                }
            }
        }
    }
}
