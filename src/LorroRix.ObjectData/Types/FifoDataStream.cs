/*
 * Buffers timing data in FIFO order between producers and consumers. Each Add method enqueues a
 * whole batch into the BlockingCollection for its kind. Each Take method removes batches and
 * flattens them into one list until about maxTake items, and each GetAllRemaining method copies
 * the queued items without removing them. Two string-keyed maps, from an external key to a Car and
 * to a long id, are filled by the mapping methods, which can announce changed keys through
 * MapsChanged. One cancellation token, given at construction, gates every add and take, and most
 * failures are caught and show up as skipped adds or null returns.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using Atom.Core;

namespace LorroRix.ObjectData.Types
{

    /// <summary>
    /// Thread-safe FIFO objects between decoders and game bridge
    /// </summary>
    public sealed class FifoDataStream : IDisposable
    {
        #region Constants
        /// <summary>
        /// Number of seconds passed to TimeSpan.FromSeconds to build the timeout argument of every
        /// TryAdd and TryTake call in this class.
        /// </summary>
        private const int FifoTimeout = 5;
        #endregion Constants

        #region Variables
        /// <summary>
        /// Each Add method skips its batch once this token is cancelled, and each Take loop both
        /// passes it to TryTake and stops on it.
        /// </summary>
        private CancellationToken _cancellationToken;

        /// <summary>
        /// Decides which lap times count as duplicates in TakeLapTimes; GetAllRemainingLapTime does
        /// not use it.
        /// </summary>
        private LaptimeFromDataStreamEqualityComparer _laptimeEqualityComparer = new LaptimeFromDataStreamEqualityComparer();
        #endregion Variables

        #region Constructors
        /// <summary>
        /// Creates every queue and map up front, so none of these properties is null after
        /// construction.
        /// </summary>
        public FifoDataStream(CancellationToken cancellationToken)
        {
            //Set cancellation token
            _cancellationToken = cancellationToken;
            // Each queue uses the default BlockingCollection constructor, which backs it with a
            // ConcurrentQueue and sets no capacity. Items come out in the order they were added,
            // and TryAdd never has to wait for room.
            Cars = new BlockingCollection<IEnumerable<Car>>();
            Drivers = new BlockingCollection<IEnumerable<Driver>>();
            InOutTimes = new BlockingCollection<IEnumerable<InOutTime>>();
            InterTimes = new BlockingCollection<IEnumerable<InterTime>>();
            LapTimes = new BlockingCollection<IEnumerable<LapTime>>();
            RaceItems = new BlockingCollection<IEnumerable<RaceItem>>();
            RaceMessages = new BlockingCollection<IEnumerable<RaceMessage>>();
            SpeedAcs = new BlockingCollection<IEnumerable<SpeedAc>>();
            Gps = new BlockingCollection<IEnumerable<Gps>>();
            // Keys compare ignoring case under the invariant culture, so "abc" and "ABC" name the
            // same mapping; MapDrivers on the next line follows the same rule.
            MapCars = new ConcurrentDictionary<string, Car>(StringComparer.InvariantCultureIgnoreCase);
            MapDrivers = new ConcurrentDictionary<string, long>(StringComparer.InvariantCultureIgnoreCase);
            AutoSessionObject = new AutoSessionObject();
        }
        #endregion Constructors

        /// <summary>
        /// Raised synchronously on the calling thread by SendMapChanged, and by AddCarMapping and
        /// AddDriverMapping when notifyChanges is true. With no subscribers, nothing happens.
        /// </summary>
        public event EventHandler<MapAddedEventArgs> MapsChanged;
        #region Properties
        /// <summary>
        /// Cars 
        /// </summary>
        public BlockingCollection<IEnumerable<Car>> Cars { get; }
        /// <summary>
        /// Drivers
        /// </summary>
        public BlockingCollection<IEnumerable<Driver>> Drivers { get; }
        /// <summary>
        /// InOutTime
        /// </summary>
        public BlockingCollection<IEnumerable<InOutTime>> InOutTimes { get; }
        /// <summary>
        /// InterTime
        /// </summary>
        public BlockingCollection<IEnumerable<InterTime>> InterTimes { get; }
        /// <summary>
        /// LapTime
        /// </summary>
        public BlockingCollection<IEnumerable<LapTime>> LapTimes { get; }
        /// <summary>
        /// RaceItem
        /// </summary>
        public BlockingCollection<IEnumerable<RaceItem>> RaceItems { get; }
        /// <summary>
        /// RaceMessage
        /// </summary>
        public BlockingCollection<IEnumerable<RaceMessage>> RaceMessages { get; }
        /// <summary>
        /// SpeedAc
        /// </summary>
        public BlockingCollection<IEnumerable<SpeedAc>> SpeedAcs { get; }
        /// <summary>
        /// Gps
        /// </summary>
        public BlockingCollection<IEnumerable<Gps>> Gps { get; }
        /// <summary>
        /// Mapping of cars
        /// </summary>
        public ConcurrentDictionary<string, Car> MapCars { get; }
        /// <summary>
        /// Mapping of drivers
        /// </summary>
        public ConcurrentDictionary<string, long> MapDrivers { get; }
        /// <summary>
        /// Created once in the constructor; this class never reads, replaces or disposes it.
        /// </summary>
        public AutoSessionObject AutoSessionObject { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Dispose all objects and collections
        /// </summary>
        public void Dispose()
        {
            // Disposes every queue and empties both maps, but leaves AutoSessionObject and the
            // event subscribers as they are. Call it last: afterwards Count and ToArray on a queue
            // throw ObjectDisposedException. The Take and GetAllRemaining methods read Count
            // outside any try block, so that exception reaches their caller, while the Add methods
            // swallow it.
            if (Cars != null)
                Cars.Dispose();
            if (Drivers != null)
                Drivers.Dispose();
            if (InOutTimes != null)
                InOutTimes.Dispose();
            if (InterTimes != null)
                InterTimes.Dispose();
            if (LapTimes != null)
                LapTimes.Dispose();
            if (RaceItems != null)
                RaceItems.Dispose();
            if (RaceMessages != null)
                RaceMessages.Dispose();
            if (SpeedAcs != null)
                SpeedAcs.Dispose();
            if (Gps != null)
                Gps.Dispose();
            if (MapCars != null)
                MapCars.Clear();
            if (MapDrivers != null)
                MapDrivers.Clear();
        }

        /// <summary>
        /// Lets a caller raise MapsChanged itself, for example after several mapping calls made
        /// with notifyChanges false, passing both key lists in one event.
        /// </summary>
        public void SendMapChanged(IEnumerable<string> updatedCars, IEnumerable<string> updatedDrivers)
        {
            // The event fires when at least one list has entries as IsNullOrEmpty judges it. Both
            // lists are passed as given, so the other one may be null or empty.
            if (!updatedCars.IsNullOrEmpty() || !updatedDrivers.IsNullOrEmpty())
            {
                MapsChanged?.Invoke(this, new MapAddedEventArgs
                {
                    AddedCars = updatedCars,
                    AddedDrivers = updatedDrivers
                });
            }
        }

        /// <summary>
        /// Adds or replaces car mappings and returns the keys that were written. A key not yet
        /// present is added, and a key already present, compared ignoring case, has its Car
        /// replaced. Null or empty input returns null, not an empty list.
        /// </summary>
        public IEnumerable<string> AddCarMapping(IEnumerable<(string ext, Car car)> carsMapping, bool notifyChanges = false)
        {
            List<string> lst = new List<string>();
            // Count() enumerates the input once here and the foreach enumerates it again, so a
            // lazily computed sequence runs twice.
            if (carsMapping == null || carsMapping.Count() == 0)
                return null;
            try
            {
                foreach (var (ext, car) in carsMapping)
                {
                    if (MapCars.TryAdd(ext, car))
                        lst.Add(ext);
                    else
                    {
                        // TryUpdate replaces the value only if it still equals tmp, the value just
                        // read. The key is added to the returned list whether or not that
                        // replacement happened.
                        if (MapCars.TryGetValue(ext, out var tmp))
                        {
                            MapCars.TryUpdate(ext, car, tmp);
                            lst.Add(ext);
                        }
                    }
                }

                // This event carries only AddedCars; AddedDrivers stays unset.
                if (notifyChanges)
                {
                    MapsChanged?.Invoke(this, new MapAddedEventArgs
                    {
                        AddedCars = lst
                    });
                }

                return lst;
            }
            catch (Exception)
            {
            }
            // Reached only after a caught exception, for example a null key making TryAdd throw.
            // Mappings written before it stay in MapCars, but no event is raised and their keys
            // are not returned.
            return null;
        }

        /// <summary>
        /// Refreshes the Car stored under keys that already exist, looking each car up by its
        /// ProviderId. Cars with an empty or unmapped ProviderId are ignored, so this never adds
        /// mappings and never raises MapsChanged.
        /// </summary>
        public void UpdateMapCarsInfo(IEnumerable<Car> cars)
        {
            try
            {
                if(!cars.IsNullOrEmpty())
                {
                    foreach(var c in cars)
                    {
                        // A null element in cars throws when ProviderId is read. The empty catch
                        // then ends the pass, so later cars in the sequence are not applied.
                        if (!string.IsNullOrEmpty(c.ProviderId))
                        {
                            if (MapCars.TryGetValue(c.ProviderId, out var tmp))
                            {
                                // As in AddCarMapping, the value is replaced only if it still
                                // equals tmp, and the result is not checked.
                                MapCars.TryUpdate(c.ProviderId, c, tmp);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Adds driver mappings from key to id and returns only the keys that were new; unlike
        /// AddCarMapping, an existing key keeps its old id. For example, with "abc" already mapped,
        /// the input ("ABC", 7) and ("def", 9) leaves "abc" unchanged, adds "def" and returns
        /// ["def"].
        /// </summary>
        public IEnumerable<string> AddDriverMapping(IEnumerable<(string ext, long id)> driversMapping, bool notifyChanges = false)
        {
            List<string> lst = new List<string>();
            if (driversMapping == null || driversMapping.Count() == 0)
                return null;
            try
            {
                foreach (var (ext, driver) in driversMapping)
                {
                    if (MapDrivers.TryAdd(ext, driver))
                        lst.Add(ext);
                }
                // The event is raised even when every key already existed, in which case
                // AddedDrivers is an empty list; AddedCars stays unset.
                if (notifyChanges)
                {
                    MapsChanged?.Invoke(this, new MapAddedEventArgs
                    {
                        AddedDrivers = lst
                    });
                }
                return lst;
            }
            catch (Exception)
            {
            }
            // Reached only after a caught exception, such as a null key making TryAdd throw.
            // Drivers added before it remain mapped, and no event is raised.
            return null;
        }

        #region Cars
        /// <summary>
        /// Add car into BlockingCollection
        /// </summary>
        /// <param name="car"><see cref="Car"/></param>
        public void AddCar(IEnumerable<Car> car)
        {
            try
            {
                // A null batch is never queued, and nothing is queued once the token is cancelled;
                // empty batches are queued like any other.
                if (car != null && Cars != null && !_cancellationToken.IsCancellationRequested)
                {
                    // The result of TryAdd is not checked. Any exception, such as after
                    // CompleteAdding or Dispose, or from cancellation during the call, is
                    // swallowed by the empty catch, so the caller gets no sign that the batch was
                    // not queued.
                    Cars.TryAdd(car, TimeSpan.FromSeconds(FifoTimeout).Milliseconds, _cancellationToken);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Take cars from bounded waiting list
        /// </summary>
        /// <param name="maxTake">maximum number of items</param>
        /// <returns>Found car or <c>null</c></returns>
        public IEnumerable<Car> TakeCars(int maxTake = 100)
        {
            List<Car> lst = null;
            // An empty queue returns null at once, without waiting. A non-empty one returns a
            // list, which can still be empty if another consumer took the batch between this check
            // and TryTake.
            if (Cars.Count > 0)
            {
                try
                {
                    lst = new List<Car>();
                    bool loop;
                    do
                    {
                        IEnumerable<Car> car = null;
                        // A false result, when nothing arrived within the timeout, adds nothing
                        // and falls through to the stop test.
                        if (Cars.TryTake(out car, TimeSpan.FromSeconds(FifoTimeout).Milliseconds, _cancellationToken))
                        {
                            lst.AddRange(car);
                        }
                        // The loop stops when the queue is empty or completed, on cancellation, or
                        // when the item count reaches maxTake. Because whole batches are added,
                        // the count can jump past maxTake. For example, with maxTake 100 and
                        // batches of 30, the count goes 30, 60, 90, 120, and the loop stops at
                        // 120.
                        loop = Cars.IsCompleted || Cars.Count == 0 || lst.Count >= maxTake || _cancellationToken.IsCancellationRequested;
                    } while (!loop);
                }
                catch (Exception)
                {
                    // Cancellation while TryTake waits throws OperationCanceledException, and an
                    // exception from AddRange lands here too. The method then returns null, and
                    // batches already taken in this call are not put back into the queue.
                    return null;
                }
            }
            return lst;
        }
        #endregion Cars

        #region Drivers
        /// <summary>
        /// Add driver into BlockingCollection
        /// </summary>
        /// <param name="driver"><see cref="Driver"/></param>
        public void AddDriver(IEnumerable<Driver> driver)
        {
            try
            {
                if (driver != null && Drivers != null && !_cancellationToken.IsCancellationRequested)
                {
                    Drivers.TryAdd(driver, TimeSpan.FromSeconds(FifoTimeout).Milliseconds, _cancellationToken);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Take drivers from bounded waiting list
        /// </summary>
        /// <param name="maxTake">maximum number of items</param>
        /// <returns>Found driver or <c>null</c></returns>
        public IEnumerable<Driver> TakeDrivers(int maxTake = 300)
        {
            // Same drain loop as TakeCars, with a default limit of 300 drivers.
            List<Driver> lst = null;
            if (Drivers.Count > 0)
            {
                try
                {
                    lst = new List<Driver>();
                    bool loop;
                    do
                    {
                        IEnumerable<Driver> driver = null;
                        if (Drivers.TryTake(out driver, TimeSpan.FromSeconds(FifoTimeout).Milliseconds, _cancellationToken))
                        {
                            lst.AddRange(driver);
                        }
                        // For example, with batches of 250 drivers the count goes 250, then 500,
                        // so two batches are taken and the call returns 500 items.
                        loop = Drivers.IsCompleted || Drivers.Count == 0 || lst.Count >= maxTake || _cancellationToken.IsCancellationRequested;
                    } while (!loop);
                }
                catch (Exception)
                {
                    // As in TakeCars, cancellation during TryTake also ends here, returning null
                    // and dropping the drivers already taken in this call.
                    return null;
                }
            }
            return lst;
        }
        #endregion Drivers


        #region InOutTimes
        /// <summary>
        /// Add inout time into BlockingCollection
        /// </summary>
        /// <param name="inoutTime"><see cref="InOutTime"/></param>
        public void AddInOutTime(IEnumerable<InOutTime> inoutTime)
        {
            try
            {
                if (inoutTime != null && InOutTimes != null && !_cancellationToken.IsCancellationRequested)
                {
                    InOutTimes.TryAdd(inoutTime, TimeSpan.FromSeconds(FifoTimeout).Milliseconds, _cancellationToken);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Take inout from bounded waiting list
        /// </summary>
        /// <param name="maxTake">maximum number of items</param>
        /// <returns>Found inout time or <c>null</c></returns>
        public IEnumerable<InOutTime> TakeInOutTimes(int maxTake = 500)
        {
            List<InOutTime> lst = null;
            // Drains in-out time batches into one list, up to a default of 500 items, and returns
            // null when the queue is empty at the start.
            if (InOutTimes.Count > 0)
            {
                try
                {
                    lst = new List<InOutTime>();
                    bool loop;
                    do
                    {
                        IEnumerable<InOutTime> inout = null;
                        if (InOutTimes.TryTake(out inout, TimeSpan.FromSeconds(FifoTimeout).Milliseconds, _cancellationToken))
                        {
                            lst.AddRange(inout);
                        }
                        loop = InOutTimes.IsCompleted || InOutTimes.Count == 0 || lst.Count >= maxTake || _cancellationToken.IsCancellationRequested;
                    } while (!loop);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return lst;
        }

        /// <summary>
        /// Gets all remaining inout times
        /// </summary>
        /// <returns>Remaning InOutTimes or <c>null</c></returns>
        public IEnumerable<InOutTime> GetAllRemainingInOutTimes()
        {
            // Unlike TakeInOutTimes, this reads without removing: every batch stays queued, so a
            // later Take still returns these items. An empty queue gives an empty list.
            List<InOutTime> lst = new List<InOutTime>();
            if (InOutTimes.Count > 0)
            {
                // The array is taken from a single snapshot of the queue, so batches added
                // meanwhile cannot make it too small.
                var arrInoutTime = InOutTimes.ToArray();
                if(!arrInoutTime.IsNullOrEmpty())
                {
                    foreach(var inout in arrInoutTime)
                    {
                        // Batches that IsNullOrEmpty flags are skipped, so a null batch adds
                        // nothing here, whereas AddRange in the Take methods throws on one.
                        if(!inout.IsNullOrEmpty())
                        {
                            lst.AddRange(inout);
                        }
                    }
                }                
            }
            return lst;
        }
        #endregion InOutTimes

        #region InterTimes
        /// <summary>
        /// Add inter time into BlockingCollection
        /// </summary>
        /// <param name="interTime"><see cref="InterTime"/></param>
        public void AddInterTime(IEnumerable<InterTime> interTime)
        {
            try
            {
                if (interTime != null && InterTimes != null && !_cancellationToken.IsCancellationRequested)
                {
                    InterTimes.TryAdd(interTime, TimeSpan.FromSeconds(FifoTimeout).Milliseconds, _cancellationToken);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Take inter from bounded waiting list
        /// </summary>
        /// <param name="maxTake">maximum number of items</param>
        /// <returns>Found inter time or <c>null</c></returns>
        public IEnumerable<InterTime> TakeInterTimes(int maxTake = 500)
        {
            List<InterTime> lst = null;
            // Same scheme as TakeInOutTimes for intermediate times, with a default limit of 500
            // items.
            if (InterTimes.Count > 0)
            {
                try
                {
                    lst = new List<InterTime>();
                    bool loop;
                    do
                    {
                        IEnumerable<InterTime> inter = null;
                        if (InterTimes.TryTake(out inter, TimeSpan.FromSeconds(FifoTimeout).Milliseconds, _cancellationToken))
                        {
                            lst.AddRange(inter);

                        }
                        loop = InterTimes.IsCompleted || InterTimes.Count == 0 || lst.Count >= maxTake || _cancellationToken.IsCancellationRequested;
                    } while (!loop);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return lst;
        }

        /// <summary>
        /// Gets all remaining intermediate times
        /// </summary>
        /// <returns>Remaning intermediate times or <c>null</c></returns>
        public IEnumerable<InterTime> GetAllRemainingInterTime()
        {
            List<InterTime> lst = new List<InterTime>();
            if (InterTimes.Count > 0)
            {
                // ToArray copies the batches in queue order and removes none of them.
                var arrInterTime = InterTimes.ToArray();
                if (!arrInterTime.IsNullOrEmpty())
                {
                    foreach (var inter in arrInterTime)
                    {
                        if (!inter.IsNullOrEmpty())
                        {
                            lst.AddRange(inter);
                        }
                    }
                }
            }
            return lst;
        }
        #endregion InterTimes

        #region LapTimes
        /// <summary>
        /// Add lap time into BlockingCollection
        /// </summary>
        /// <param name="laptime"><see cref="laptime"/></param>
        public void AddLapTime(IEnumerable<LapTime> laptime)
        {
            try
            {
                if (laptime != null && LapTimes != null && !_cancellationToken.IsCancellationRequested)
                {
                    LapTimes.TryAdd(laptime, TimeSpan.FromSeconds(FifoTimeout).Milliseconds, _cancellationToken);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Take lap from bounded waiting list
        /// </summary>
        /// <param name="maxTake">maximum number of items</param>
        /// <returns>Found lap time or <c>null</c></returns>
        public IEnumerable<LapTime> TakeLapTimes(int maxTake = 500)
        {
            List<LapTime> lst = null;
            // Unlike the other Take methods, this one drops duplicate lap times while draining.
            if (LapTimes.Count > 0)
            {
                try
                {
                    lst = new List<LapTime>();
                    bool loop;
                    do
                    {
                        IEnumerable<LapTime> laptime = null;
                        if (LapTimes.TryTake(out laptime, TimeSpan.FromSeconds(FifoTimeout).Milliseconds, _cancellationToken))
                        {
                            foreach (var lt in laptime)
                            {
                                // Contains scans the whole list with the comparer for each lap
                                // time, so the first occurrence is kept and later equal ones are
                                // skipped, and the cost grows with the square of the items
                                // gathered. For example, batches [A, B] and [B2, C], with B2 equal
                                // to B, give [A, B, C].
                                if (!lst.Contains(lt, _laptimeEqualityComparer))
                                   lst.Add(lt);
                            }
                        }
                        // maxTake counts unique lap times only, since duplicates were never added
                        // to the list.
                        loop = LapTimes.IsCompleted || LapTimes.Count == 0 || lst.Count >= maxTake || _cancellationToken.IsCancellationRequested;
                    } while (!loop);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return lst;
        }

        /// <summary>
        /// Gets all remaining lap times
        /// </summary>
        /// <returns>Remaning lap times or <c>null</c></returns>
        public IEnumerable<LapTime> GetAllRemainingLapTime()
        {
            List<LapTime> lst = new List<LapTime>();
            if (LapTimes.Count > 0)
            {
                // No duplicate removal here: a lap time queued twice appears twice, unlike in
                // TakeLapTimes.
                var arrLapTime = LapTimes.ToArray();
                if (!arrLapTime.IsNullOrEmpty())
                {
                    foreach (var lap in arrLapTime)
                    {
                        if (!lap.IsNullOrEmpty())
                        {
                            lst.AddRange(lap);
                        }
                    }
                }
            }
            return lst;
        }
        #endregion LapTimes

        #region RaceItems
        /// <summary>
        /// Add racemgr item into BlockingCollection
        /// </summary>
        /// <param name="raceItem"><see cref="raceItem"/></param>
        public void AddRaceItem(IEnumerable<RaceItem> raceItem)
        {
            try
            {
                if (raceItem != null && RaceItems != null && !_cancellationToken.IsCancellationRequested)
                {
                    RaceItems.TryAdd(raceItem, TimeSpan.FromSeconds(FifoTimeout).Milliseconds, _cancellationToken);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Take racemgr item from bounded waiting list
        /// </summary>
        /// <param name="maxTake">maximum number of items</param>
        /// <returns>Found racemgr item or <c>null</c></returns>
        public IEnumerable<RaceItem> TakeRaceItems(int maxTake = 500)
        {
            List<RaceItem> lst = null;
            // An empty queue at entry returns null; otherwise batches are flattened in arrival
            // order, up to about 500 items by default.
            if (RaceItems.Count > 0)
            {
                try
                {
                    lst = new List<RaceItem>();
                    bool loop;
                    do
                    {
                        IEnumerable<RaceItem> racemgrItem = null;
                        if (RaceItems.TryTake(out racemgrItem, TimeSpan.FromSeconds(FifoTimeout).Milliseconds, _cancellationToken))
                        {
                            lst.AddRange(racemgrItem);
                        }
                        loop = RaceItems.IsCompleted || RaceItems.Count == 0 || lst.Count >= maxTake || _cancellationToken.IsCancellationRequested;
                    } while (!loop);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return lst;
        }

        /// <summary>
        /// Gets all remaining racemgr items
        /// </summary>
        /// <returns>Remaning race items or <c>null</c></returns>
        public IEnumerable<RaceItem> GetAllRemainingRaceItem()
        {
            List<RaceItem> lst = new List<RaceItem>();
            if (RaceItems.Count > 0)
            {
                // Snapshot copy only; the race items stay queued for TakeRaceItems.
                var arrRaceItem = RaceItems.ToArray();
                if (!arrRaceItem.IsNullOrEmpty())
                {
                    foreach (var race in arrRaceItem)
                    {
                        if (!race.IsNullOrEmpty())
                        {
                            lst.AddRange(race);
                        }
                    }
                }
            }
            return lst;
        }
        #endregion RaceItems

        #region RaceMessages
        /// <summary>
        /// Add race message into BlockingCollection
        /// </summary>
        /// <param name="raceMsg"><see cref="raceMsg"/></param>
        public void AddRaceMessage(IEnumerable<RaceMessage> raceMsg)
        {
            try
            {
                // Same guards as AddCar: null batches and adds after cancellation are skipped, and
                // failures are swallowed.
                if (raceMsg != null && RaceMessages != null && !_cancellationToken.IsCancellationRequested)
                {
                    RaceMessages.TryAdd(raceMsg, TimeSpan.FromSeconds(FifoTimeout).Milliseconds, _cancellationToken);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Take race messages from bounded waiting list
        /// </summary>
        /// <param name="maxTake">maximum number of items</param>
        /// <returns>Found <see cref="IEnumerable{T}"/> of <see cref="RaceMessage"/> or <c>null</c></returns>
        public IEnumerable<RaceMessage> TakeRaceMessages(int maxTake = 500)
        {
            List<RaceMessage> lst = null;
            if (RaceMessages.Count > 0)
            {
                try
                {
                    lst = new List<RaceMessage>();
                    bool loop;
                    do
                    {
                        IEnumerable<RaceMessage> racemsg = null;
                        if (RaceMessages.TryTake(out racemsg, TimeSpan.FromSeconds(FifoTimeout).Milliseconds, _cancellationToken))
                        {
                            lst.AddRange(racemsg);
                        }
                        // The limit is checked only after a batch is added, so one batch larger
                        // than maxTake is still taken whole. For example, a single batch of 600
                        // with maxTake 500 returns all 600.
                        loop = RaceMessages.IsCompleted || RaceMessages.Count == 0 || lst.Count >= maxTake || _cancellationToken.IsCancellationRequested;
                    } while (!loop);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return lst;
        }

        /// <summary>
        /// Gets all remaining race messages
        /// </summary>
        /// <returns>Remaning race message or <c>null</c></returns>
        public IEnumerable<RaceMessage> GetAllRemainingRaceMessage()
        {
            List<RaceMessage> lst = new List<RaceMessage>();
            if (RaceMessages.Count > 0)
            {
                var arrRaceMsg = RaceMessages.ToArray();
                if (!arrRaceMsg.IsNullOrEmpty())
                {
                    foreach (var msg in arrRaceMsg)
                    {
                        if (!msg.IsNullOrEmpty())
                        {
                            lst.AddRange(msg);
                        }
                    }
                }
            }
            return lst;
        }
        #endregion RaceMessages

        #region SpeedAcs
        /// <summary>
        /// Add speed item into BlockingCollection
        /// </summary>
        /// <param name="speedac"><see cref="speedac"/></param>
        public void AddSpeedAc(IEnumerable<SpeedAc> speedac)
        {
            try
            {
                if (speedac != null && SpeedAcs != null && !_cancellationToken.IsCancellationRequested)
                {
                    SpeedAcs.TryAdd(speedac, TimeSpan.FromSeconds(FifoTimeout).Milliseconds, _cancellationToken);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Take speed item from bounded waiting list
        /// </summary>
        /// <param name="maxTake">maximum number of items</param>
        /// <returns>Found speedac item or <c>null</c></returns>
        public IEnumerable<SpeedAc> TakeSpeedAcs(int maxTake = 500)
        {
            List<SpeedAc> lst = null;
            // Default limit 500. Returns null on an empty queue or after a caught exception, and a
            // list otherwise.
            if (SpeedAcs.Count > 0)
            {
                try
                {
                    lst = new List<SpeedAc>();
                    bool loop;
                    do
                    {
                        IEnumerable<SpeedAc> speedacItem = null;
                        if (SpeedAcs.TryTake(out speedacItem, TimeSpan.FromSeconds(FifoTimeout).Milliseconds, _cancellationToken))
                        {
                            lst.AddRange(speedacItem);
                        }
                        loop = SpeedAcs.IsCompleted || SpeedAcs.Count == 0 || lst.Count >= maxTake || _cancellationToken.IsCancellationRequested;
                    } while (!loop);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return lst;
        }

        /// <summary>
        /// Gets all remaining speedac items
        /// </summary>
        /// <returns>Remaning speedac times or <c>null</c></returns>
        public IEnumerable<SpeedAc> GetAllRemainingSpeedAc()
        {
            List<SpeedAc> lst = new List<SpeedAc>();
            if (SpeedAcs.Count > 0)
            {
                var arrSpeed = SpeedAcs.ToArray();
                if (!arrSpeed.IsNullOrEmpty())
                {
                    foreach (var speed in arrSpeed)
                    {
                        if (!speed.IsNullOrEmpty())
                        {
                            lst.AddRange(speed);
                        }
                    }
                }
            }
            return lst;
        }
        #endregion SpeedAcs


        #region Gps
        /// <summary>
        /// Add gps into BlockingCollection
        /// </summary>
        /// <param name="gps"><see cref="Gps"/></param>
        public void AddGps(IEnumerable<Gps> gps)
        {
            try
            {
                // Same guards as the other Add methods: null batches and adds after cancellation
                // are skipped, and failures are swallowed.
                if (gps != null && Gps != null && !_cancellationToken.IsCancellationRequested)
                {
                    Gps.TryAdd(gps, TimeSpan.FromSeconds(FifoTimeout).Milliseconds, _cancellationToken);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Take gps from bounded waiting list
        /// </summary>
        /// <param name="maxTake">maximum number of items</param>
        /// <returns>Found <see cref="IEnumerable{T}"/> of <see cref="Gps"/> or <c>null</c></returns>
        public IEnumerable<Gps> TakeGps(int maxTake = 2_000)
        {
            List<Gps> lst = null;
            // Gps has the largest default limit, 2,000 items; otherwise it uses the same drain
            // loop as the other queues.
            if (Gps.Count > 0)
            {
                try
                {
                    lst = new List<Gps>();
                    bool loop;
                    do
                    {
                        IEnumerable<Gps> gps = null;
                        if (Gps.TryTake(out gps, TimeSpan.FromSeconds(FifoTimeout).Milliseconds, _cancellationToken))
                        {
                            lst.AddRange(gps);
                        }
                        // The loop ends as soon as the queue reads empty after a take, so it does
                        // not wait for new batches. TryTake only waits if another consumer emptied
                        // the queue between the check and the take.
                        loop = Gps.IsCompleted || Gps.Count == 0 || lst.Count >= maxTake || _cancellationToken.IsCancellationRequested;
                    } while (!loop);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return lst;
        }

        /// <summary>
        /// Gets all remaining gps
        /// </summary>
        /// <returns>Remaning gps or <c>null</c></returns>
        public IEnumerable<Gps> GetAllRemainingGps()
        {
            // Copies the queued GPS items without removing them, so a later TakeGps still returns
            // them; an empty queue gives an empty list.
            List<Gps> lst = new List<Gps>();
            if (Gps.Count > 0)
            {
                var arrGps = Gps.ToArray();
                if (!arrGps.IsNullOrEmpty())
                {
                    foreach (var g in arrGps)
                    {
                        if (!g.IsNullOrEmpty())
                        {
                            lst.AddRange(g);
                        }
                    }
                }
            }
            return lst;
        }
        #endregion Gps
        #endregion Methods



    }
}
