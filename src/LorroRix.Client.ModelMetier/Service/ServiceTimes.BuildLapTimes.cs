/*
 * Builds the lap-by-lap table rows for one car in one session. It loads the car's lap times,
 * intermediate, loop, extra-section and speed-acceleration-loop times, speed values, in/out
 * information and extrapolated laps, and groups the per-lap data into dictionaries keyed by lap
 * number. Rows come out in three stages: one row per recorded lap time, then one row for the lap
 * after the last recorded one, then extrapolated future laps unless the car retired on that lap.
 * Several values carry from row to row: the latest in/out info, the retired lap number, the
 * best-time values fed to UpdateImprovedFlags, and the last completed row, which seeds the current
 * lap's driver and pit-stop count. Each row is filled between BeginUpdate and EndUpdate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Atom.Core;
using LorroRix.Client.IService;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Calculation;
using LorroRix.StaticData;

namespace LorroRix.Client.ModelMetier.Service;

public partial class ServiceTimes : ServiceWithCustomColumnBase<LaptimeViewModel>, IServiceTimes
{
    /// <summary>
    /// Returns completed rows, then the current-lap row, then extrapolated rows; returns null
    /// instead of an empty list when the car has no lap times, intermediate times, speed values or
    /// in/out information at all.
    /// </summary>
    private IList<LaptimeViewModel> BuildLapTimes(
        long eventId, long sessionId, Car car)
    {
        List<LaptimeViewModel> result = new List<LaptimeViewModel>();

        int currentLapNumber = 0;
        // Every fetch below passes useRaceTimeFilter: true, so all data sources are filtered the
        // same way before being matched up by lap number.
        IEnumerable<LapTime>? lapTimes = this.GetAllLapTimesByCarAndSession(car.Id, sessionId, useRaceTimeFilter: true);
        // Sorted ascending so that Last() below gives the highest extrapolated lap number and the
        // loop at the end emits rows in lap order; a null result becomes an empty list.
        List<LapExtrapolated> extrapolatedLaps = this.Mdl.LapExtrapolatedManager
            .GetExtrapolatedLaps(car.Id)?.OrderBy(m => m.LapNumber).ToList() ?? [];
        IEnumerable<InterTime>? interTimes = this.GetAllInterTimesByCarAndSession(car.Id, sessionId, useRaceTimeFilter: true);
        IEnumerable<InterTime>? loopTimes = this.GetAllLoopTimesByCarAndSession(car.Id, sessionId, useRaceTimeFilter: true);
        IEnumerable<InterTime>? xtraSectionTimes = this.GetAllXtraSectionTimesByCarAndSession(car.Id, sessionId, useRaceTimeFilter: true);
        IEnumerable<InterTime>? speedAccLoopTimes = this.GetAllSpeedAccLoopTimesByCarAndSession(car.Id, sessionId, useRaceTimeFilter: true);
        IEnumerable<SpeedAc>? speedAcs = this.GetAllSpeedAcsByCarAndSession(car.Id, sessionId, useRaceTimeFilter: true);
        Dictionary<int, InOutInfo>? inOutInfosByLap = this.GetInOutInfosLapByLap(car.Id, sessionId, lapNum: -1, useRaceTimeFilter: true);

        // Loop, extra-section and speed-acceleration-loop times are not part of this check, so a
        // car with only those has no rows.
        if (lapTimes.IsNullOrEmpty() && interTimes.IsNullOrEmpty() && speedAcs.IsNullOrEmpty()
            && inOutInfosByLap.IsNullOrEmpty())
        {
            return null;
        }

        // Each grouping becomes a lookup from lap number to that lap's entries; OrderBy is stable,
        // so entries of one lap keep their source order, and that is the order their setters are
        // later called in.
        Dictionary<int, IGrouping<int, InterTime>>? interTimesByLap = interTimes?.OrderBy(n => n.LapNumber)
            .GroupBy(n => n.LapNumber).ToDictionary(n => n.Key, n => n);
        Dictionary<int, IGrouping<int, InterTime>>? loopTimesByLap = loopTimes?.OrderBy(n => n.LapNumber)
            .GroupBy(n => n.LapNumber).ToDictionary(n => n.Key, n => n);
        Dictionary<int, IGrouping<int, InterTime>>? xtraSectionTimesByLap = xtraSectionTimes?.OrderBy(n => n.LapNumber)
            .GroupBy(n => n.LapNumber).ToDictionary(n => n.Key, n => n);
        Dictionary<int, IGrouping<int, SpeedAc>>? speedAcsByLap = speedAcs?.OrderBy(n => n.LapNumber)
            .GroupBy(n => n.LapNumber).ToDictionary(n => n.Key, n => n);
        Dictionary<int, IGrouping<int, InterTime>>? speedAccLoopTimesByLap = speedAccLoopTimes?.OrderBy(n => n.LapNumber)
            .GroupBy(n => n.LapNumber).ToDictionary(n => n.Key, n => n);

        // Each lap time makes its own row, so a lap number that appears twice yields two rows.
        IOrderedEnumerable<LapTime>? orderedLapTimes = lapTimes?.OrderBy(n => n.LapNumber);

        long carId = car.Id;
        string category = car.Category;
        // A non-empty local colour takes precedence over the car's own colour when computing the
        // display colour.
        string localColor = this.Mdl.SrvCarDriver.GetCarLocalColor(car.CarNumber);
        string? displayColor = this.Mdl.SrvCarDriver.GetDisplayCarColor(car.Id,
            !string.IsNullOrEmpty(localColor) ? localColor : car.Color, car.Category);
        string tyreManufacturer = car.TyreManufacturer;

        // lapCount is one past the highest recorded lap, or 1 with no lap times;
        // extrapolatedLapCount is the highest extrapolated lap number because the list is sorted.
        int lapCount = !orderedLapTimes.IsNullOrEmpty() ? orderedLapTimes.Last().LapNumber + 1 : 1;
        int extrapolatedLapCount = !extrapolatedLaps.IsNullOrEmpty() ? extrapolatedLaps.Last().LapNumber : 0;

        // laps holds 1 to lapCount + extrapolatedLapCount; for example, last lap 12 and highest
        // extrapolated lap 20 give 13 + 20 = 33 entries, 1 through 33.
        int[] laps = new int[lapCount + extrapolatedLapCount];
        for (int i = 0; i < lapCount + extrapolatedLapCount; i++)
        {
            laps[i] = i + 1;
        }

        // Custom field values are prepared once for every lap number and then applied to each row
        // through AddCustomValuesToViewModel.
        var customValues = this.PrepareCustomValues(eventId, sessionId, carId, laps, this.Mdl.SrvCustomFieldValue
            .GetAllCustomFields(eventId));

        LaptimeViewModel? previousViewModel = null;
        InOutInfo? inOutInfo = null;
        // A negative value means no retirement has been seen; the `< 0` guard below means only the
        // first retired lap time sets it.
        int retiredLapNumber = -10;
        TimeSpan? bestLapTime = null;
        // These arrays and bestLapTime are shared by every completed and current row, so
        // UpdateImprovedFlags compares each row against the bests of the rows before it.
        TimeSpan?[] bestInterTimes = new TimeSpan?[10];
        TimeSpan?[] bestLoopTimes = new TimeSpan?[49];
        TimeSpan?[] bestXtraSectionTimes = new TimeSpan?[10];
        // May be null; each later use is guarded, and a null result just leaves tyre lap counts
        // and in/out timings unset.
        CalculationResult? calculationResult = this.Mdl.SrvCalcul.CalculResultByCarManager.GetCalculationResult(car.Id);

        if (!orderedLapTimes.IsNullOrEmpty())
        {
            foreach (LapTime lapTime in orderedLapTimes)
            {
                // With no in/out dictionary, inOutInfo stays null for every row.
                if (inOutInfosByLap != null)
                {
                    // A lap with its own in/out entry replaces the carried one; a lap without one
                    // inherits the previous status and counters, with this lap's timings
                    // recomputed.
                    if (inOutInfosByLap.TryGetValue(lapTime.LapNumber, out InOutInfo? info))
                    {
                        inOutInfo = info;
                    }
                    else if (inOutInfo != null)
                    {
                        // These stay 0 when a dictionary is null or lacks the lap, and 0 or
                        // negative values are turned into null in the new InOutInfo.
                        double lastInterToIn = 0;
                        double lastLoopToIn = 0;
                        double outToFirstInter = 0;
                        double outToFirstLoop = 0;
                        calculationResult?.InOutResult?.LastInterToInTimeByLap?.TryGetValue(lapTime.LapNumber, out lastInterToIn);
                        calculationResult?.InOutResult?.LastLoopToInTimeByLap?.TryGetValue(lapTime.LapNumber, out lastLoopToIn);
                        calculationResult?.InOutResult?.OutToFirstInterTimeByLap?.TryGetValue(lapTime.LapNumber, out outToFirstInter);
                        calculationResult?.InOutResult?.OutToFirstLoopTimeByLap?.TryGetValue(lapTime.LapNumber, out outToFirstLoop);

                        // A fresh object is built rather than editing the carried one, so the
                        // entry stored in inOutInfosByLap for an earlier lap is left unchanged.
                        inOutInfo = new InOutInfo
                        {
                            CarId = carId, CarStatus = inOutInfo.CarStatus,
                            LapNumber = lapTime.LapNumber, NbPitStop = inOutInfo.NbPitStop,
                            NbSpecialLap = inOutInfo.NbSpecialLap, SessionId = sessionId,
                            PowerModeAttackOn = inOutInfo.PowerModeAttackOn,
                            PowerModeFanboostOn = inOutInfo.PowerModeFanboostOn,
                            LastPitStopLapNumber = inOutInfo.LastPitStopLapNumber,
                            LastInterToInTime = lastInterToIn > 0 ? lastInterToIn : null,
                            LastLoopToInTime = lastLoopToIn > 0 ? lastLoopToIn : null,
                            OutToFirstInterTime = outToFirstInter > 0 ? outToFirstInter : null,
                            OutToFirstLoopTime = outToFirstLoop > 0 ? outToFirstLoop : null
                        };
                    }
                }

                int lapNumber = lapTime.LapNumber;
                currentLapNumber = lapNumber;
                TimeSpan? laptime = lapTime.Laptime.DoubleMsToTimeSpan();
                double? raceTime = lapTime.RaceTime;
                long? passingTime = lapTime.PassingTime;
                // The pit-stop count comes from the carried in/out info, or 0 when none has been
                // seen yet.
                int nbPitStop = inOutInfo?.NbPitStop ?? 0;
                bool isUsed = lapTime.IsUsed;

                long driverId = 0;
                string driverName = string.Empty;
                string driverShortName = string.Empty;
                // Stays true when the lap time has no driver, which lets a driver found in the
                // timing data replace the car's default driver further down.
                bool noLapDriver = true;

                // IsRetiredLapNumber may name a later lap than this one; the row is flagged only
                // when its lap number matches.
                if (retiredLapNumber < 0 && lapTime.IsRetired)
                {
                    retiredLapNumber = lapTime.IsRetiredLapNumber;
                }

                if (lapTime.DriverId != null)
                {
                    noLapDriver = false;
                    driverId = lapTime.DriverId.Value;
                    Driver? driver = this.Mdl.DrvManager.GetDriver(driverId);
                    if (driver != null)
                    {
                        driverName = driver.Name;
                        driverShortName = driver.ShortName;
                    }
                }
                else
                {
                    // Fallback to the car's first listed driver; only the name is taken, so the
                    // short name stays empty.
                    IEnumerable<Driver>? carDrivers = this.Mdl.DrvManager.GetAllDriversByCar(carId);
                    if (!carDrivers.IsNullOrEmpty())
                    {
                        Driver firstDriver = carDrivers.FirstOrDefault();
                        driverId = firstDriver.Id;
                        driverName = firstDriver.Name;
                    }
                }

                // The retired flag is true only on the row whose lap number equals the recorded
                // retired lap.
                LaptimeViewModel lapViewModel = new LaptimeViewModel(
                    sessionId, car.Id, car.CarNumber, car.PitPosition, isUsed, retiredLapNumber == lapNumber,
                    car.TeamName, lapNumber, category,
                    tyreManufacturer, driverId, driverName, driverShortName, laptime, nbPitStop, null, TimeType.FL, 0, null, null, null, displayColor, raceTime, passingTime,
                    null, null, car.IsInMyTeam, car.IsEnemyToFollow, 0, null, null, null, lapTime.Comment);
                // EndUpdate runs in finally, so the row leaves update mode even if a step throws.
                try
                {
                    lapViewModel.BeginUpdate();

                    // Tyre lap count comes from the calculation result's matching completed lap; a
                    // count of 0 is stored as null.
                    if (calculationResult != null && !calculationResult.LapsCompleted.IsNullOrEmpty())
                    {
                        LapCompleted? completedLap =
                            calculationResult.LapsCompleted.FirstOrDefault(n => n.LapNumber == lapTime.LapNumber);
                        if (completedLap != null)
                        {
                            lapViewModel.TyreLapCount = completedLap.TyreLapCount != 0 ? completedLap.TyreLapCount : null;
                        }
                    }

                    // inOutInfo may still be null here when no in/out data exists up to this lap.
                    lapViewModel.SetInOutTime(inOutInfo);

                    long timingDriverId = 0;

                    // For a lap without its own driver, the first positive driver id found among
                    // intermediate, then loop, then extra-section times becomes the timing driver;
                    // speed data is not consulted.
                    if (!interTimesByLap.IsNullOrEmpty()
                        && interTimesByLap.TryGetValue(lapNumber, out IGrouping<int, InterTime>? lapInterTimes)
                        && !lapInterTimes.IsNullOrEmpty())
                    {
                        foreach (InterTime interTime in lapInterTimes)
                        {
                            if (noLapDriver && timingDriverId == 0 && interTime.DriverId > 0)
                            {
                                timingDriverId = interTime.DriverId;
                            }

                            lapViewModel.InterTime.SetInterTime(interTime);
                        }
                    }

                    if (!loopTimesByLap.IsNullOrEmpty()
                        && loopTimesByLap.TryGetValue(lapNumber, out IGrouping<int, InterTime>? lapLoopTimes)
                        && !lapLoopTimes.IsNullOrEmpty())
                    {
                        foreach (InterTime loopTime in lapLoopTimes)
                        {
                            if (noLapDriver && timingDriverId == 0 && loopTime.DriverId > 0)
                            {
                                timingDriverId = loopTime.DriverId;
                            }

                            lapViewModel.LoopTime.SetLoopTime(loopTime);
                        }
                    }

                    if (!xtraSectionTimesByLap.IsNullOrEmpty()
                        && xtraSectionTimesByLap.TryGetValue(lapNumber, out IGrouping<int, InterTime>? lapXtraSectionTimes)
                        && !lapXtraSectionTimes.IsNullOrEmpty())
                    {
                        foreach (InterTime xtraSectionTime in lapXtraSectionTimes)
                        {
                            if (noLapDriver && timingDriverId == 0 && xtraSectionTime.DriverId > 0)
                            {
                                timingDriverId = xtraSectionTime.DriverId;
                            }

                            lapViewModel.XtraSectionTime.SetInterTime(xtraSectionTime);
                        }
                    }

                    if (!speedAcsByLap.IsNullOrEmpty()
                        && speedAcsByLap.TryGetValue(lapNumber, out IGrouping<int, SpeedAc>? lapSpeedAcs)
                        && !lapSpeedAcs.IsNullOrEmpty())
                    {
                        foreach (SpeedAc speedAc in lapSpeedAcs)
                        {
                            lapViewModel.Speeds.SetSpeedAc(speedAc);
                        }
                    }

                    if (!speedAccLoopTimesByLap.IsNullOrEmpty()
                        && speedAccLoopTimesByLap.TryGetValue(lapNumber, out IGrouping<int, InterTime>? lapSpeedAccLoopTimes)
                        && !lapSpeedAccLoopTimes.IsNullOrEmpty())
                    {
                        foreach (InterTime speedAccLoopTime in lapSpeedAccLoopTimes)
                        {
                            lapViewModel.SpeedAccLoopTimes.SetLoopTime(speedAccLoopTime);
                        }
                    }

                    // SetDriver is called only when the timing driver differs from the one already
                    // on the row.
                    if (noLapDriver && timingDriverId > 0 && lapViewModel.DriverId != timingDriverId)
                    {
                        this.SetDriver(lapViewModel, timingDriverId);
                    }

                    this.AddCustomValuesToViewModel(customValues, lapViewModel);
                    // bestLapTime is passed by ref and the arrays are shared, so row order
                    // matters: lap times were sorted by lap number so improvements are judged
                    // chronologically.
                    this.UpdateImprovedFlags(lapViewModel, ref bestLapTime, bestInterTimes, bestLoopTimes, bestXtraSectionTimes);
                    this.UpdateTrackStatus(lapViewModel);
                }
                finally
                {
                    lapViewModel.EndUpdate();
                }

                // Remembered so the current-lap row can reuse the last completed lap's driver and
                // pit-stop count.
                previousViewModel = lapViewModel;
                result.Add(lapViewModel);
            }
        }

        // The current lap is one past the last recorded lap, or 1 when there are no lap times; for
        // example, last lap 12 gives current lap 13.
        currentLapNumber++;
        // When the car retired on this lap, no extrapolated rows follow it.
        bool isRetiredLap = retiredLapNumber == currentLapNumber;
        long previousDriverId = 0;
        string previousDriverName = string.Empty;
        string previousDriverShortName = string.Empty;
        int previousNbPitStop = 0;
        if (previousViewModel != null)
        {
            previousDriverId = previousViewModel.DriverId;
            previousDriverName = previousViewModel.DriverName;
            previousDriverShortName = previousViewModel.DriverShortName;
            previousNbPitStop = previousViewModel.NbPitStop;
        }

        // The current lap has no lap time, race time or passing time yet; driver and pit stops
        // default to the last completed row, or to 0 and empty strings.
        LaptimeViewModel currentLapViewModel = new LaptimeViewModel(
            sessionId, car.Id, car.CarNumber, car.PitPosition, true, isRetiredLap,
            car.TeamName, currentLapNumber, category,
            tyreManufacturer, previousDriverId, previousDriverName, previousDriverShortName, null, previousNbPitStop, null, TimeType.FL, 0, null, null, null, displayColor, null,
            null, null, null, car.IsInMyTeam, car.IsEnemyToFollow, 0, null, null, null, null);
        try
        {
            // Same carry-forward rule as for completed laps, applied to the current lap number.
            if (inOutInfosByLap != null && inOutInfosByLap.TryGetValue(currentLapNumber, out InOutInfo? currentInfo))
            {
                inOutInfo = currentInfo;
            }
            else if (inOutInfo != null)
            {
                double lastInterToIn = 0;
                double lastLoopToIn = 0;
                double outToFirstInter = 0;
                double outToFirstLoop = 0;
                calculationResult?.InOutResult?.LastInterToInTimeByLap?.TryGetValue(currentLapNumber, out lastInterToIn);
                calculationResult?.InOutResult?.LastLoopToInTimeByLap?.TryGetValue(currentLapNumber, out lastLoopToIn);
                calculationResult?.InOutResult?.OutToFirstInterTimeByLap?.TryGetValue(currentLapNumber, out outToFirstInter);
                calculationResult?.InOutResult?.OutToFirstLoopTimeByLap?.TryGetValue(currentLapNumber, out outToFirstLoop);

                inOutInfo = new InOutInfo
                {
                    CarId = carId, CarStatus = inOutInfo.CarStatus,
                    LapNumber = currentLapNumber, NbPitStop = inOutInfo.NbPitStop,
                    NbSpecialLap = inOutInfo.NbSpecialLap, SessionId = sessionId,
                    PowerModeAttackOn = inOutInfo.PowerModeAttackOn,
                    PowerModeFanboostOn = inOutInfo.PowerModeFanboostOn,
                    LastPitStopLapNumber = inOutInfo.LastPitStopLapNumber,
                    LastInterToInTime = lastInterToIn > 0 ? lastInterToIn : null,
                    LastLoopToInTime = lastLoopToIn > 0 ? lastLoopToIn : null,
                    OutToFirstInterTime = outToFirstInter > 0 ? outToFirstInter : null,
                    OutToFirstLoopTime = outToFirstLoop > 0 ? outToFirstLoop : null
                };
            }

            currentLapViewModel.BeginUpdate();

            // Tyre lap count is read the same way as for completed laps, with 0 stored as null.
            if (calculationResult != null && !calculationResult.LapsCompleted.IsNullOrEmpty())
            {
                LapCompleted? completedLap =
                    calculationResult.LapsCompleted.FirstOrDefault(n => n.LapNumber == currentLapNumber);
                if (completedLap != null)
                {
                    currentLapViewModel.TyreLapCount = completedLap.TyreLapCount != 0 ? completedLap.TyreLapCount : null;
                }
            }

            currentLapViewModel.SetInOutTime(inOutInfo);

            // An explicit flag for the car wins; without one, the lap counts as used only while
            // the latest in/out status is Running.
            bool? isUsedFlag = this.GetCurrentLapIsUsedFlag(carId);
            if (isUsedFlag == null)
            {
                currentLapViewModel.IsUsed = inOutInfo != null && inOutInfo.CarStatus == CarStatus.Running;
            }
            else
            {
                currentLapViewModel.IsUsed = isUsedFlag.Value;
            }

            long timingDriverId = 0;

            if (!interTimesByLap.IsNullOrEmpty()
                && interTimesByLap.TryGetValue(currentLapNumber, out IGrouping<int, InterTime>? lapInterTimes)
                && !lapInterTimes.IsNullOrEmpty())
            {
                foreach (InterTime interTime in lapInterTimes)
                {
                    // Unlike completed laps there is no noLapDriver check, because this row never
                    // has a driver from a lap time.
                    if (timingDriverId == 0 && interTime.DriverId > 0)
                    {
                        timingDriverId = interTime.DriverId;
                    }

                    currentLapViewModel.InterTime.SetInterTime(interTime);
                }
            }

            if (!loopTimesByLap.IsNullOrEmpty()
                && loopTimesByLap.TryGetValue(currentLapNumber, out IGrouping<int, InterTime>? lapLoopTimes)
                && !lapLoopTimes.IsNullOrEmpty())
            {
                foreach (InterTime loopTime in lapLoopTimes)
                {
                    if (timingDriverId == 0 && loopTime.DriverId > 0)
                    {
                        timingDriverId = loopTime.DriverId;
                    }

                    currentLapViewModel.LoopTime.SetLoopTime(loopTime);
                }
            }

            if (!xtraSectionTimesByLap.IsNullOrEmpty()
                && xtraSectionTimesByLap.TryGetValue(currentLapNumber, out IGrouping<int, InterTime>? lapXtraSectionTimes)
                && !lapXtraSectionTimes.IsNullOrEmpty())
            {
                foreach (InterTime xtraSectionTime in lapXtraSectionTimes)
                {
                    if (timingDriverId == 0 && xtraSectionTime.DriverId > 0)
                    {
                        timingDriverId = xtraSectionTime.DriverId;
                    }

                    currentLapViewModel.XtraSectionTime.SetInterTime(xtraSectionTime);
                }
            }

            if (!speedAcsByLap.IsNullOrEmpty()
                && speedAcsByLap.TryGetValue(currentLapNumber, out IGrouping<int, SpeedAc>? lapSpeedAcs)
                && !lapSpeedAcs.IsNullOrEmpty())
            {
                foreach (SpeedAc speedAc in lapSpeedAcs)
                {
                    currentLapViewModel.Speeds.SetSpeedAc(speedAc);
                }
            }

            if (!speedAccLoopTimesByLap.IsNullOrEmpty()
                && speedAccLoopTimesByLap.TryGetValue(currentLapNumber, out IGrouping<int, InterTime>? lapSpeedAccLoopTimes)
                && !lapSpeedAccLoopTimes.IsNullOrEmpty())
            {
                foreach (InterTime speedAccLoopTime in lapSpeedAccLoopTimes)
                {
                    currentLapViewModel.SpeedAccLoopTimes.SetLoopTime(speedAccLoopTime);
                }
            }

            // Any driver seen in this lap's timing data replaces the one inherited from the
            // previous row.
            if (timingDriverId > 0 && currentLapViewModel.DriverId != timingDriverId)
            {
                this.SetDriver(currentLapViewModel, timingDriverId);
            }

            this.AddCustomValuesToViewModel(customValues, currentLapViewModel);
            // The current lap takes part in improvement detection with the same shared bests as
            // the completed laps.
            this.UpdateImprovedFlags(currentLapViewModel, ref bestLapTime, bestInterTimes, bestLoopTimes, bestXtraSectionTimes);
            this.UpdateTrackStatus(currentLapViewModel);
        }
        finally
        {
            currentLapViewModel.EndUpdate();
        }

        result.Add(currentLapViewModel);

        // isRetiredLap is true only when the first retired lap found equals the current lap
        // number.
        if (!isRetiredLap)
        {
            for (int i = 0; i < extrapolatedLaps.Count; i++)
            {
                LapExtrapolated extrapolatedLap = extrapolatedLaps[i];
                // Extrapolated laps at or before the current lap are skipped, since recorded or
                // current rows already cover those numbers.
                if (extrapolatedLap.LapNumber <= currentLapNumber)
                {
                    continue;
                }

                long driverId = 0;
                string driverName = string.Empty;
                string driverShortName = string.Empty;
                // The driver is resolved as for completed laps, from the extrapolated lap's own
                // driver id or else the car's first driver.
                long? extrapolatedDriverId = extrapolatedLap.DrvId;
                if (extrapolatedDriverId != null)
                {
                    driverId = extrapolatedDriverId.Value;
                    Driver? driver = this.Mdl.DrvManager.GetDriver(driverId);
                    if (driver != null)
                    {
                        driverName = driver.Name;
                        driverShortName = driver.ShortName;
                    }
                }
                else
                {
                    IEnumerable<Driver>? carDrivers = this.Mdl.DrvManager.GetAllDriversByCar(carId);
                    if (!carDrivers.IsNullOrEmpty())
                    {
                        Driver firstDriver = carDrivers.FirstOrDefault();
                        driverId = firstDriver.Id;
                        driverName = firstDriver.Name;
                    }
                }

                TimeSpan? laptime = null;
                double? raceTime = null;
                long? passingTime = null;
                // Lap time, race time and passing time are copied only for positive lap numbers;
                // otherwise they stay null.
                if (extrapolatedLap.LapNumber > 0)
                {
                    laptime = extrapolatedLap.Laptime.DoubleMsToTimeSpan();
                    raceTime = extrapolatedLap.RaceTime;
                    passingTime = extrapolatedLap.PassingTime;
                }

                // Pit-stop count comes from the extrapolated lap itself, not from the carried
                // in/out info.
                int nbPitStop = extrapolatedLap.NbPitstop;

                // Used and retired flags come from the extrapolated lap rather than from the
                // current-lap logic.
                LaptimeViewModel extrapolatedViewModel = new LaptimeViewModel(
                    sessionId, car.Id, car.CarNumber, car.PitPosition, extrapolatedLap.IsUsed, extrapolatedLap.IsRetired,
                    car.TeamName, extrapolatedLap.LapNumber,
                    category,
                    tyreManufacturer, driverId, driverName, driverShortName, laptime, nbPitStop, null, TimeType.FL, 0, null, null, null, displayColor, raceTime,
                    passingTime, null, null, car.IsInMyTeam, car.IsEnemyToFollow, 0, null, null, null, null);
                try
                {
                    extrapolatedViewModel.BeginUpdate();

                    // Tyre lap count is taken from the calculation result's extrapolated laps when
                    // it has one with the same lap number, with 0 stored as null.
                    if (calculationResult != null)
                    {
                        LapExtrapolated? calculatedLap =
                            calculationResult.LapsExtrapolated?.FirstOrDefault(m => m.LapNumber == extrapolatedLap.LapNumber);
                        if (calculatedLap != null)
                        {
                            extrapolatedViewModel.TyreLapCount = calculatedLap.TyreLapCount != 0 ? calculatedLap.TyreLapCount : null;
                        }
                    }

                    // Marks the row as extrapolated so it can be told apart from recorded and
                    // current rows.
                    extrapolatedViewModel.IsExtrapolatedLap = true;
                    // The data source is chosen from the row's intermediate times as they stand
                    // before ApplyExtrapolatedLap runs.
                    extrapolatedViewModel.LapDataSource = extrapolatedViewModel.InterTime != null && extrapolatedViewModel.InterTime.HasIntertimeValue
                        ? LapDataSource.ByIntermediateTimeAndExtrapolatedLapTime
                        : LapDataSource.ByExtrapolatedLapTime;
                    // UpdateImprovedFlags is not called for extrapolated rows, so predicted values
                    // never change the shared best times.
                    this.ApplyExtrapolatedLap(extrapolatedLap, extrapolatedViewModel);
                    this.AddCustomValuesToViewModel(customValues, extrapolatedViewModel);
                    this.UpdateTrackStatus(extrapolatedViewModel);
                }
                finally
                {
                    extrapolatedViewModel.EndUpdate();
                }

                result.Add(extrapolatedViewModel);
            }
        }

        // Completed rows in lap order, then the current lap, then extrapolated laps in ascending
        // lap order.
        return result;
    }
}
