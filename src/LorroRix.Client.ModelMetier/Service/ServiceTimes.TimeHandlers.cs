/*
 * Merges batches of server results into the laptime collection: extrapolated laps, inter times,
 * loop times and speed/acceleration loop times. Each handler takes a list of untyped messages,
 * keeps only those of the expected result type and flattens their entries. Each entry is matched
 * to an existing LaptimeViewModel or turned into a new one, and the collection is written through
 * SetDataToCollection. Listeners are then told through LAPTIMES_ADDED, LAPTIMES_UPDATED or
 * LAPTIMES_REMOVED. The three inter-time handlers share FindOrCreateLap and work under lockObject,
 * while the extrapolation path brackets its writes with BeginUpdate/EndUpdate. Every handler
 * catches exceptions and logs them as warnings, so a failed batch may be left partly applied.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Calculation;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.Client.ModelMetier.Service
{
    public partial class ServiceTimes : ServiceWithCustomColumnBase<LaptimeViewModel>, IServiceTimes
    {
        /// <summary>
        /// Works in three phases. First, each car whose result asks for ClearAllBeforeSet loses its
        /// laps above the highest lap number that result carried. Next, each extrapolated lap
        /// either updates the view model FindLap returns, or is queued by car and lap number. Last,
        /// the queued laps are built into new view models and added in one batch.
        /// </summary>
        private void ApplyExtrapolatedLaps(List<object> messages)
        {
            // A null or empty batch does nothing, not even the clearing phase.
            if (messages.IsNullOrEmpty())
            {
                return;
            }
            List<LapExtrapolated> lapExtrapolateds = new List<LapExtrapolated>();
            List<LaptimeViewModel> laptimes = new List<LaptimeViewModel>();
            List<LaptimeViewModel> extrapolationByLapUpdatedList = new List<LaptimeViewModel>();

            // on recup le plus grand numero de tour deja recu pour chaque voiture dont laps supp sont envoyees
            Dictionary<long, int> biggestLapByCarId = new Dictionary<long, int>();

            for (int indexMessage = 0; indexMessage < messages.Count; indexMessage++)
            {
                // Messages of any other type fail the `as` cast and are skipped.
                var result = messages[indexMessage] as WcfMsgSendExtrapolationToAll.Results;
                if (result != null)
                {
                    // -1 is the value kept when a result carries no laps. With ClearAllBeforeSet
                    // set, ClearLapsOfCar then removes every lap numbered 0 or more for that car.
                    // Example: laps 12, 13 and 14 give 14, so laps 15 and up are removed.
                    int biggestLap = -1;
                    if (!result.ExtrapolatedLaps.IsNullOrEmpty())
                    {
                        foreach (LapExtrapolated lap in result.ExtrapolatedLaps)
                        {
                            if (lap.LapNumber > biggestLap)
                            {
                                biggestLap = lap.LapNumber;
                            }
                            lapExtrapolateds.Add(lap);
                        }
                    }

                    if (result.ClearAllBeforeSet)
                    {
                        // When one car appears in several clearing results, the last one
                        // overwrites the limit set by the earlier ones.
                        biggestLapByCarId[result.CarId] = biggestLap;
                    }
                }
            }

            try
            {
                // mise à jours des laps supplémentaires
                foreach (KeyValuePair<long, int> entry in biggestLapByCarId) // clear each carid laps above given biggestLap
                {
                    long carId = entry.Key;
                    int biggestLap = entry.Value;

                    // Clearing runs before the empty-list return below, so a clear-only message
                    // still removes laps.
                    ClearLapsOfCar(carId, biggestLap);
                }

                if (lapExtrapolateds.IsNullOrEmpty())
                {
                    return;
                }

                long sessionId = Mdl.SrvContextSelector.CurrentSessionId;
                long eventId = Mdl.SrvContextSelector.CurrentEventId;
                IList<CustomField> customFields = Mdl.SrvCustomFieldValue.FieldMng.GetAllCustomFields(eventId);

                var dicOfLaps = new Dictionary<long, SortedList<int, LapExtrapolated>>();



                foreach (LapExtrapolated lap in lapExtrapolateds)
                {
                    long carId = lap.CarId;
                    int lapNumber = lap.LapNumber;
                    // A lap that already exists is updated in place. Only laps not yet present are
                    // queued to be built as new view models.
                    var vmLap = FindLap(carId, lapNumber);
                    if (vmLap is null)
                    {
                        // The SortedList keeps each car's queued laps in ascending lap order. A
                        // later lap with the same car and number replaces the earlier one.
                        if (!dicOfLaps.ContainsKey(carId))
                        {
                            dicOfLaps.Add(carId, new SortedList<int, LapExtrapolated> { { lapNumber, lap } });
                        }
                        else
                        {
                            if (!dicOfLaps[carId].ContainsKey(lapNumber))
                            {
                                dicOfLaps[carId].Add(lapNumber, lap);
                            }
                            else
                            {
                                dicOfLaps[carId][lapNumber] = lap; // or force update 
                            }
                        }
                    }
                    else
                    {
                        // Updated laps are reported in one LAPTIMES_UPDATED message before any new
                        // lap is built.
                        ApplyExtrapolatedLap(lap, vmLap);
                        extrapolationByLapUpdatedList.Add(vmLap);
                    }
                }

                // Mise à jour des laps existants.
                if (extrapolationByLapUpdatedList.Count > 0)
                {
                    this.SendMvpMsg(LaptimeViewModelMessages.LAPTIMES_UPDATED, extrapolationByLapUpdatedList);
                }

                if (dicOfLaps.IsNullOrEmpty())
                {
                    return;
                }

                // Caches each car's display colour for this call only, so the car-driver service
                // is asked at most once per car.
                var colorsByCarIdDic = new Dictionary<long, string>();// record colors to avoid refresh each time car manager


                foreach (var entry in dicOfLaps)
                {
                    long carId = entry.Key;
                    var car = Mdl.SrvCarDriver.CarMng.GetValue(carId);

                    // A car the car manager doesn't know is skipped, and all of its queued laps
                    // are dropped.
                    if (car is null)
                    {
                        continue;
                    }

                    string teamName = car.TeamName;
                    string carNumber = car.CarNumber;
                    string carCategory = car.Category;

                    if (!colorsByCarIdDic.TryGetValue(car.Id, out string carColor))
                    {
                        var localcolor = Mdl.SrvCarDriver.GetCarLocalColor(car.CarNumber);
                        // The local colour looked up by car number wins over car.Color whenever it
                        // is non-empty.
                        carColor = Mdl.SrvCarDriver.GetDisplayCarColor(car.Id, !string.IsNullOrEmpty(localcolor) ? localcolor : car.Color, car.Category);
                        colorsByCarIdDic[car.Id] = carColor;
                    }

                    string tyreManufacturer = car.TyreManufacturer;

                    SortedList<int, LapExtrapolated> valuePairs = entry.Value;
                    // Each SortedList was created with one entry, so First and Last are safe. They
                    // give the smallest and largest queued lap numbers.
                    int firstKey = valuePairs.Keys.First();
                    int lastKey = valuePairs.Keys.Last();
                    // The range covers every number between the ends, gaps included. Example:
                    // queued laps 5, 7 and 9 give the array [5, 6, 7, 8, 9].
                    int[] lapRanges = new int[lastKey - firstKey + 1];
                    for (int i = firstKey; i <= lastKey; i++)
                    {
                        lapRanges[i - firstKey] = i;
                    }

                    // Custom values are fetched once per car for the whole range, not once per
                    // lap.
                    CustomValuesBag customFieldDicForThisCarId = PrepareCustomValues(eventId, sessionId, carId, lapRanges, Mdl.SrvCustomFieldValue.GetAllCustomFields(eventId));

                    // The car's calculation result is read here only for the tyre lap count of
                    // matching laps. It may be null.
                    CalculationResult calculResultOfCar = Mdl.SrvCalcul.CalculResultByCarManager.GetCalculationResult(carId);

                    foreach (var lapNumber in valuePairs.Keys)
                    {
                        LapExtrapolated lapExtra = valuePairs[lapNumber];

                        // These defaults stand when no driver can be resolved: id 0 and empty
                        // names.
                        long driverId = 0;
                        string drvName = string.Empty;
                        string driverShortName = string.Empty;
                        long? drvId = lapExtra.DrvId;
                        // With an explicit driver id, that id is kept even when the driver manager
                        // returns no driver; only the names stay empty.
                        if (drvId.HasValue)
                        {
                            drvId = lapExtra.DrvId;
                            driverId = drvId.Value;
                            Driver driver = Mdl.DrvManager.GetDriver(driverId);
                            if (driver is not null)
                            {
                                drvName = driver.Name;
                                driverShortName = driver.ShortName;
                            }
                        }
                        else
                        {
                            // Without a driver id, the first driver listed for the car is used.
                            // The short name stays empty on this path.
                            IEnumerable<Driver> carDrivers = Mdl.DrvManager.GetAllDriversByCar(carId);
                            if (!carDrivers.IsNullOrEmpty())
                            {
                                Driver firstDriver = carDrivers.FirstOrDefault();
                                driverId = firstDriver.Id;
                                drvName = firstDriver.Name;
                            }
                        }

                        TimeSpan? laptime = null;
                        double? racetime = null;
                        long? passingtime = null;
                        // Only a positive lap time sets the lap time, race time and passing time.
                        // A zero or negative value leaves all three null.
                        if (lapExtra.Laptime > 0)
                        {
                            laptime = AtomConverter.DoubleMsToTimeSpan(lapExtra.Laptime);
                            racetime = lapExtra.RaceTime;
                            passingtime = lapExtra.PassingTime;
                        }
                        int nbPitStop = lapExtra.NbPitstop;

                        // Arguments are positional. The extrapolated lap supplies the used and
                        // retired flags, lap number, pit stop count and times; the car supplies
                        // the rest.
                        LaptimeViewModel laptimeViewModel = new LaptimeViewModel(sessionId, car.Id, car.CarNumber, car.PitPosition, lapExtra.IsUsed, lapExtra.IsRetired, car.TeamName, lapExtra.LapNumber, carCategory, tyreManufacturer, driverId, drvName, driverShortName, laptime, nbPitStop, null, TimeType.PowerModeStandard, 0, null, null, null, carColor, racetime, passingtime, null, null, car.IsInMyTeam, car.IsEnemyToFollow, 0, null, null, null, null);

                        try
                        {
                            // EndUpdate and the add to laptimes run in finally. An exception still
                            // ends the lap's update, then leaves through the outer catch, which
                            // skips the remaining laps and the batch insert.
                            laptimeViewModel.BeginUpdate();

                            LapExtrapolated extrapolEntry = calculResultOfCar?.LapsExtrapolated?.FirstOrDefault(x => x.LapNumber == lapNumber);
                            if (extrapolEntry is not null)
                            {
                                // A tyre lap count of 0 becomes null.
                                laptimeViewModel.TyreLapCount = extrapolEntry.TyreLapCount == 0 ? null : extrapolEntry.TyreLapCount;
                            }

                            laptimeViewModel.IsExtrapolatedLap = true;
                            // The source is EXTRAPOLATIONADVNC only when the lap already holds an
                            // inter time value; otherwise it is EXTRAPOLATION.
                            laptimeViewModel.LapDataSource = laptimeViewModel.InterTime is not null && laptimeViewModel.InterTime.HasIntertimeValue ? LapDataSource.EXTRAPOLATIONADVNC : LapDataSource.EXTRAPOLATION;

                            ApplyExtrapolatedPitInfo(lapExtra, laptimeViewModel);
                            AddCustomValuesToViewModel(customFieldDicForThisCarId, laptimeViewModel);
                            UpdateTrackStatus(laptimeViewModel);
                        }
                        finally
                        {
                            laptimeViewModel.EndUpdate();

                            laptimes.Add(laptimeViewModel);
                        }
                    }
                }

                if (!laptimes.IsNullOrEmpty())
                {
                    try
                    {
                        // All new laps are written and announced within one BeginUpdate/EndUpdate
                        // pair. EndUpdate runs even if the write fails.
                        BeginUpdate();
                        SetDataToCollection(laptimes);
                        this.SendMvpMsg(LaptimeViewModelMessages.LAPTIMES_ADDED, laptimes); 

                    }
                    finally
                    {
                        EndUpdate();
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed here. Clearing and updates already applied before the
                // failure stay in place.
                Logger.Warn($"{GetType().Name}.SetProjectedByLaps : {ex.Message}");
            }
        }

        /// <summary>
        /// Removes a car's laps whose number is above biggestLap and reports them in one
        /// LAPTIMES_REMOVED message. A carId of 0 or less is ignored. Failures are logged, not
        /// thrown.
        /// </summary>
        private void ClearLapsOfCar(long carId, int biggestLap)
        {
            try
            {
                if (carId <= 0)
                {
                    return;
                }

                try
                {
                    BeginUpdate();

                    // With biggestLap at -1, the predicate matches every lap of the car numbered 0
                    // or more.
                    var removedData = ClearDataByCriteria(carId, lap => lap.LapNumber > biggestLap);

                    if (!removedData.IsNullOrEmpty())
                    {
                        // The removed items are copied into a new list before being sent.
                        this.SendMvpMsg(LaptimeViewModelMessages.LAPTIMES_REMOVED, new List<LaptimeViewModel>(removedData));
                    }
                }
                finally
                {
                    EndUpdate();
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ".ClearDataForCarIfAboveLap : " + ex.Message);
            }
        }

        /// <summary>
        /// Applies inter times for the current session only. Entries for other sessions are
        /// skipped. Each entry finds or creates its lap and is written into XtraSectionTime or
        /// InterTime. The lap's driver is then set, and the lap is written back to the collection.
        /// </summary>
        private void ApplyInterTimes(List<object> messages)
        {
            try
            {
                if (messages.IsNullOrEmpty())
                {
                    return;
                }

                List<InterTime> allMessageinterTimes = new List<InterTime>();
                for (int i = 0; i < messages.Count; i++)
                {
                    WcfMsgSetInterTimes.Results result = messages[i] as WcfMsgSetInterTimes.Results;
                    if (result is not null && !result.InterTimes.IsNullOrEmpty())
                    {
                        allMessageinterTimes.AddRange(result.InterTimes);
                    }
                }
                if (allMessageinterTimes.Count <= 0)
                {
                    return;
                }

                List<LaptimeViewModel> lapsToUpdate = new List<LaptimeViewModel>();
                List<LaptimeViewModel> lapAddList = new List<LaptimeViewModel>();

                long sessionId = Mdl.SrvContextSelector.CurrentSessionId;

                // Lookup, creation and write-back happen under lockObject. The ADDED and UPDATED
                // messages are sent only after the lock is released.
                lock (lockObject)
                {
                    foreach (InterTime iTime in allMessageinterTimes)
                    {
                        if (iTime.SessionId != sessionId)
                        {
                            continue;
                        }

                        var lapData = FindOrCreateLap(sessionId, iTime.CarId, iTime.LapNumber);

                        if (lapData.lap is null)
                        {
                            continue;
                        }

                        // At most one of the two flags is true. An existing lap hit by several
                        // inter times is added to lapsToUpdate once per inter time.
                        if (lapData.updated)
                        {
                            lapsToUpdate.Add(lapData.lap);
                        }
                        if (lapData.added)
                        {
                            lapAddList.Add(lapData.lap);
                        }

                        // Extra section times and main inter times are kept in separate holders on
                        // the same lap.
                        if (iTime.IsXtraSectionTime)
                        {
                            lapData.lap.XtraSectionTime.SetInterTime(iTime);
                        }
                        else
                        {
                            lapData.lap.InterTime.SetInterTime(iTime);
                        }

                        SetDriver(lapData.lap, iTime.DriverId);

                        // Only a main inter time can raise an extrapolated lap's source to
                        // EXTRAPOLATIONADVNC, and only once that lap holds an inter time value.
                        if (!iTime.IsXtraSectionTime && lapData.lap.IsExtrapolatedLap)
                        {
                            if (lapData.lap.InterTime.HasIntertimeValue)
                            {
                                lapData.lap.LapDataSource = LapDataSource.EXTRAPOLATIONADVNC;
                            }
                        }
                        // Each lap is written back right after its inter time is applied, not once
                        // per batch.
                        SetDataToCollection(new LaptimeViewModel[] { lapData.lap });
                    }
                }
                if (lapAddList.Count > 0)
                {
                    this.SendMvpMsg(LaptimeViewModelMessages.LAPTIMES_ADDED, lapAddList);
                }
                if (lapsToUpdate.Count > 0)
                {
                    this.SendMvpMsg(LaptimeViewModelMessages.LAPTIMES_UPDATED, lapsToUpdate);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name}.SetInterTimes : {ex.Message}");
            }
        }

        /// <summary>
        /// Probes for the lap with a throwaway view model keyed by session, car and lap number. A
        /// found lap is returned with updated set. Otherwise an empty lap is created and filled
        /// from in/out info, the previous lap or the car, and returned with added set. Failed
        /// creation gives (null, false, false).
        /// </summary>
        private (LaptimeViewModel lap, bool added, bool updated) FindOrCreateLap(long sessionId, long carId, int lapNumber)
        {
            bool added = false;
            bool updated = false;
            (LaptimeViewModel lap, LaptimeViewModel previousLap) = FindLapAndPreviousLap(new LaptimeViewModel(sessionId, carId, lapNumber, true, false));
            if (lap is not null)
            {
                updated = true;
            }
            else
            {
                // isLatestLap is true when the value IsCarRetired returns equals this lap number.
                bool isLatestLap = IsCarRetired(carId, sessionId) == lapNumber;

                lap = CreateEmptyLaptimeViewModel(sessionId, carId, lapNumber, true, isLatestLap);
                if (lap is null)
                {
                    return (null, false, false);
                }

                Dictionary<int, InOutInfo> inOutInfoDic1 = GetInOutInfosLapByLap(lap.CarId, lap.SessionId, lap.LapNumber);
                // Takes the value of the dictionary's first entry. A null or empty dictionary
                // yields null, which is still passed to SetInOutTime.
                var inOutInfo = inOutInfoDic1?.FirstOrDefault().Value;
                lap.SetInOutTime(inOutInfo);


                // Driver names are copied from the previous lap only when the new lap has none.
                // With no previous lap they become null.
                if (string.IsNullOrEmpty(lap.DriverShortName))
                {
                    lap.DriverShortName = previousLap?.DriverShortName;
                }

                if (string.IsNullOrEmpty(lap.DriverName))
                {
                    lap.DriverName = previousLap?.DriverName;
                }
                // Team and enemy flags come from the previous lap when there is one, else from the
                // car. If neither exists, the flags keep the values from creation.
                if (previousLap is not null)
                {
                    lap.IsInMyTeam = previousLap.IsInMyTeam;
                    lap.IsEnemy = previousLap.IsEnemy;
                }
                else
                {
                    Car car = Mdl.CarManager.GetValue(carId);
                    if (car is not null)
                    {
                        lap.IsInMyTeam = car.IsInMyTeam;
                        lap.IsEnemy = car.IsEnemyToFollow;
                    }
                }

                added = true;
            }

            return (lap, added, updated);
        }

        /// <summary>
        /// Follows the same steps as ApplyInterTimes but stores each entry as a loop time. It does
        /// not set a driver or change the data source.
        /// </summary>
        private void ApplyLoopTimes(List<object> messages)
        {
            try
            {
                if (messages.IsNullOrEmpty())
                {
                    return;
                }

                List<InterTime> allMessageinterTimes = new List<InterTime>();
                for (int i = 0; i < messages.Count; i++)
                {
                    WcfMsgSetInterTimes.Results result = messages[i] as WcfMsgSetInterTimes.Results;
                    if (result is not null && !result.InterTimes.IsNullOrEmpty())
                    {
                        allMessageinterTimes.AddRange(result.InterTimes);
                    }
                }
                if (allMessageinterTimes.Count <= 0)
                {
                    return;
                }

                List<LaptimeViewModel> lapsToUpdate = new List<LaptimeViewModel>();
                List<LaptimeViewModel> lapAddList = new List<LaptimeViewModel>();

                long sessionId = Mdl.SrvContextSelector.CurrentSessionId;

                lock (lockObject)
                {
                    foreach (InterTime iTime in allMessageinterTimes)
                    {
                        if (iTime.SessionId != sessionId)
                        {
                            continue;
                        }

                        var lapData = FindOrCreateLap(sessionId, iTime.CarId, iTime.LapNumber);

                        if (lapData.lap is null)
                        {
                            continue;
                        }

                        if (lapData.updated)
                        {
                            lapsToUpdate.Add(lapData.lap);
                        }
                        if (lapData.added)
                        {
                            lapAddList.Add(lapData.lap);
                        }

                        // When the lap has no LoopTime, nothing is stored. The lap is still
                        // written back and reported.
                        lapData.lap.LoopTime?.SetLoopTime(iTime);
                        SetDataToCollection(new LaptimeViewModel[] { lapData.lap });
                    }

                }
                if (lapAddList.Count > 0)
                {
                    this.SendMvpMsg(LaptimeViewModelMessages.LAPTIMES_ADDED, lapAddList);
                }
                if (lapsToUpdate.Count > 0)
                {
                    this.SendMvpMsg(LaptimeViewModelMessages.LAPTIMES_UPDATED, lapsToUpdate);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name}.SetLoopTime : {ex.Message}");
            }
        }

        /// <summary>
        /// Follows the same steps as ApplyLoopTimes but stores each entry in the lap's
        /// speed/acceleration loop times.
        /// </summary>
        private void ApplySpeedAccLoopTimes(List<object> messages)
        {
            try
            {
                if (messages.IsNullOrEmpty())
                {
                    return;
                }

                List<InterTime> allMessageinterTimes = new List<InterTime>();
                for (int i = 0; i < messages.Count; i++)
                {
                    WcfMsgSetInterTimes.Results result = messages[i] as WcfMsgSetInterTimes.Results;
                    if (result is not null && !result.InterTimes.IsNullOrEmpty())
                    {
                        allMessageinterTimes.AddRange(result.InterTimes);
                    }
                }
                if (allMessageinterTimes.Count <= 0)
                {
                    return;
                }

                List<LaptimeViewModel> lapsToUpdate = new List<LaptimeViewModel>();
                List<LaptimeViewModel> lapAddList = new List<LaptimeViewModel>();

                long sessionId = Mdl.SrvContextSelector.CurrentSessionId;

                lock (lockObject)
                {
                    foreach (InterTime iTime in allMessageinterTimes)
                    {
                        if (iTime.SessionId != sessionId)
                        {
                            continue;
                        }

                        var lapData = FindOrCreateLap(sessionId, iTime.CarId, iTime.LapNumber);

                        if (lapData.lap is null)
                        {
                            continue;
                        }

                        if (lapData.updated)
                        {
                            lapsToUpdate.Add(lapData.lap);
                        }
                        if (lapData.added)
                        {
                            lapAddList.Add(lapData.lap);
                        }

                        // When SpeedAccLoopTimes is null, the entry is dropped. The lap is still
                        // written back and counts as added or updated.
                        lapData.lap.SpeedAccLoopTimes?.SetLoopTime(iTime);
                        SetDataToCollection(new LaptimeViewModel[] { lapData.lap });
                    }

                }
                if (lapAddList.Count > 0)
                {
                    this.SendMvpMsg(LaptimeViewModelMessages.LAPTIMES_ADDED, lapAddList);
                }
                if (lapsToUpdate.Count > 0)
                {
                    this.SendMvpMsg(LaptimeViewModelMessages.LAPTIMES_UPDATED, lapsToUpdate);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name}.SetSpeedAccLoopTime : {ex.Message}");
            }
        }
    }
}
