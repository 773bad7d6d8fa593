/*
 * Turns pushed timing and calculation messages into per-lap view models for the current session
 * and keeps them in the service's collections. Each handler receives a List<object> and keeps only
 * the one WCF result type it handles, merging their payloads. Under lockObject it finds or creates
 * LaptimeViewModel entries, writes their fields and stores them with SetDataToCollection. After
 * the lock is released it sends MVP messages that keep added laps apart from updated laps.
 * Calculation results go through the best-lap helper, ApplyInOutTimings and RecalculateCars, where
 * long.MinValue in the car-id set stands for every car. The four WCF message handlers catch
 * exceptions and log them as warnings.
 */
using Atom.Core;
using Atom.Mvp;
using Castle.Windsor;
using DevExpress.Data.Filtering;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ModelMetier.Service.Helpers;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.StaticData;
using LorroRix.Initialization;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace LorroRix.Client.ModelMetier.Service
{
  public partial class ServiceTimes : ServiceWithCustomColumnBase<LaptimeViewModel>, IServiceTimes
  {
    #region Private Event handlers

    /// <summary>
    /// Splits the batch into ordinary laps and retired-lap updates. Ordinary laps are applied first
    /// because ApplyRetiredLaps skips any lap that FindLap cannot find, so a lap created in this
    /// same batch is already present when its retirement is applied.
    /// </summary>
    private void ProcessLapTimeResults(List<object> e)
    {
      try
      {
        // Maj des temps au tour
        if (e.IsNullOrEmpty()) return;
        List<LapTime> laps = new List<LapTime>();
        List<LapTime> retiredLaps = new List<LapTime>();

        for (int i = 0; i < e.Count; i++)
        {
          // The "as" cast yields null for any other message type, so foreign objects in the batch
          // are skipped without error.
          WcfMsgSetLapTimes.Results result = e[i] as WcfMsgSetLapTimes.Results;
          if (result != null)
          {
            if (!result.LapTimes.IsNullOrEmpty())
            {
              // IsRetiredUpdate decides the list a result goes to, and all its laps go there
              // together.
              if (result.IsRetiredUpdate)
              {
                retiredLaps.AddRange(result.LapTimes);
              }
              else
              {
                laps.AddRange(result.LapTimes);
              }
            }
          }
        }
        if (laps.Count == 0 && retiredLaps.Count == 0) return;
        if (laps.Count > 0) ApplyLapTimes(laps);
        if (retiredLaps.Count > 0) ApplyRetiredLaps(retiredLaps);
      }
      catch (Exception ex)
      {
        // Only the type name and exception message are logged. Laps applied before the failure
        // stay applied and the rest of the batch is dropped.
        Logger.Warn(GetType().Name + " : " + ex.Message);
      }
    }

    /// <summary>
    /// Merges in/out passing times from every matching message, then creates or refreshes the lap
    /// each time belongs to. Items from other sessions are ignored.
    /// </summary>
    private void ProcessInOutTimes(List<object> e)
    {
      try
      {
        // Maj des temps de passages dans les Intermediates,au loop
        if (e.IsNullOrEmpty()) return;
        List<InOutTime> inOutTimes = new List<InOutTime>();

        for (int i = 0; i < e.Count; i++)
        {
          WcfMsgSetInOutTimes.Results result = e[i] as WcfMsgSetInOutTimes.Results;
          if (result != null)
          {
            if (!result.InOutTimes.IsNullOrEmpty())
            {
              inOutTimes.AddRange(result.InOutTimes);
            }
          }
        }

        if (inOutTimes.Count > 0)
        {
          List<InOutInfo> inouts = new List<InOutInfo>();
          List<LaptimeViewModel> newLaps = new List<LaptimeViewModel>();
          List<LaptimeViewModel> updatedLaps = new List<LaptimeViewModel>();

          // The session id is read once, so a session change during the loop does not mix sessions
          // within one batch.
          long currentSessionId = Mdl.SrvContextSelector.CurrentSessionId;

          // A null result from the race-time filter ends the handler before any lap is touched or
          // any notification is sent.
          var filteredInOutTimes = Mdl.SrvRaceTime.FilterByRaceTime<InOutTime>(inOutTimes, null, 1);
          if (filteredInOutTimes == null)
            return;

          lock (lockObject)
          {
            foreach (InOutTime item in filteredInOutTimes)
            {
              if (item.SessionId == currentSessionId)
              {
                // The view model built here only serves as a lookup key. Item1 is the matching
                // lap, if any, and Item2 is the lap before it, which supplies the defaults used
                // below.
                var result = FindLapAndPreviousLap(new LaptimeViewModel(currentSessionId, item.CarId, item.LapNumber, true, false));
                LaptimeViewModel lt = result.Item1;
                LaptimeViewModel previousLt = result.Item2;

                if (lt == null)
                {
                  // IsCarRetired returns a lap number, and the new lap counts as the retirement
                  // lap only when that number equals this item's lap number.
                  bool isRetirementLap = IsCarRetired(item.CarId, item.SessionId, true) == item.LapNumber;
                  // creation
                  lt = CreateEmptyLaptimeViewModel(currentSessionId, item.CarId, item.LapNumber, false, isRetirementLap);
                  // When the view model cannot be created the item is skipped, and nothing is
                  // added or notified for it.
                  if (lt == null) continue;

                  var inob = GetInOutInfosLapByLap(lt.CarId, lt.SessionId, lt.LapNumber, true, false, false)?.FirstOrDefault().Value;
                  
                  lt.SetInOutTime(inob);
                  
                  // A new lap with no driver names takes them from the previous lap, so the driver
                  // still shows before the lap's own data arrives.
                  if (string.IsNullOrEmpty(lt.DriverShortName))
                  {
                    lt.DriverShortName = previousLt?.DriverShortName;
                  }
                  if (string.IsNullOrEmpty(lt.DriverName))
                  {
                    lt.DriverName = previousLt?.DriverName;
                  }
                  newLaps.Add(lt);
                  
                  if (inob != null)
                  {
                    inouts.Add(inob);
                  }
                  // Team flags come from the previous lap when there is one, and otherwise from
                  // the car manager. If the car is unknown too, the flags stay as the factory set
                  // them.
                  if (previousLt != null)
                  {
                    lt.IsInMyTeam = previousLt.IsInMyTeam;
                    lt.IsEnemy = previousLt.IsEnemy;
                  }
                  else
                  {
                    var c = Mdl.CarManager.GetValue(item.CarId);
                    if (c != null)
                    {
                      lt.IsInMyTeam = c.IsInMyTeam;
                      lt.IsEnemy = c.IsEnemyToFollow;
                    }
                  }
                }
                else
                {
                  // On an existing lap the in/out data is replaced only when new info exists, so a
                  // missing lookup never clears values already shown.
                  var inob = GetInOutInfosLapByLap(lt.CarId, lt.SessionId, lt.LapNumber, true, false, false)?.FirstOrDefault().Value;
                  if (inob != null)
                  {
                    lt.SetInOutTime(inob);
                    inouts.Add(inob);
                  }
                  updatedLaps.Add(lt);
                }
                // Applies only to laps that have no lap time yet. A stored current-lap flag wins;
                // otherwise the lap counts as used only when it has neither a pit-in nor a pit-out
                // race time. For example, a lap with PitInRaceTime set and no flag gets IsUsed
                // false.
                if (!lt.LastLaptime.HasValue)
                {
                  var isUsedFlag = GetCurrentLapIsUsedFlag(lt.CarId);

                  if (!isUsedFlag.HasValue)
                  {
                    lt.IsUsed = lt.PitInRaceTime == null && lt.PitOutRaceTime == null;
                  }
                  else
                  {
                    lt.IsUsed = isUsedFlag.Value;
                  }
                }
                SetDataToCollection(lt);
              }
            }
          }
          // Notifications are sent after the lock is released, with separate lists for created and
          // refreshed laps.
          if (newLaps.Count > 0)
          {
            // Notifications
            this.SendMvpMsg(Consts.Mvp_PrivateDataAdded, newLaps);
          }
          if (updatedLaps.Count > 0)
          {
            // Notifications
            this.SendMvpMsg(Consts.Mvp_PrivateDataUpdated, updatedLaps);
          }
          if (inouts.Count > 0)
          {
            this.SendMvpMsg(Consts.Mvp_PrivateInOutUpdated, inouts);
          }
        }
      }
      catch (Exception ex)
      {
        Logger.Warn(GetType().Name + " : " + ex.Message);
      }
    }

    /// <summary>
    /// Attaches speed-trap readings to their laps, creating a lap when FindOrCreateLap has none
    /// yet.
    /// </summary>
    private void ProcessSpeedAcs(List<object> e)
    {
      try
      {
        if (e.IsNullOrEmpty()) return;

        List<SpeedAc> speedAcs = new List<SpeedAc>();

        for (int i = 0; i < e.Count; i++)
        {
          WcfMsgSetSpeedAcs.Results result = e[i] as WcfMsgSetSpeedAcs.Results;
          if (result != null)
          {
            if (!result.SpeedAcs.IsNullOrEmpty())
            {
              speedAcs.AddRange(result.SpeedAcs);
            }
          }
        }

        if (speedAcs.Count > 0)
        {
          long currentSessionId = Mdl.SrvContextSelector.CurrentSessionId;
          List<LaptimeViewModel> newLaps = new List<LaptimeViewModel>();
          List<LaptimeViewModel> updatedLaps = new List<LaptimeViewModel>();

          lock (lockObject)
          {
            foreach (SpeedAc item in speedAcs)
            {
              if (item.SessionId == currentSessionId)
              {
                // Item1 is the lap, Item2 marks it as newly created and Item3 as updated. Both
                // lists are filled from these two flags independently.
                var result = FindOrCreateLap(currentSessionId, item.CarId, item.LapNumber);
                if (result.Item1 != null)
                {
                  if (result.Item2)
                  {
                    newLaps.Add(result.Item1);
                  }
                  if (result.Item3)
                  {
                    updatedLaps.Add(result.Item1);
                  }

                  // The speed value is written after the lap is sorted into a notification list
                  // but before it is stored, so the stored lap already carries it.
                  result.Item1.Speeds.SetSpeedAc(item);
                  SetDataToCollection(result.Item1);
                }
              }
            }
          }
          if (newLaps.Count > 0)
          {
            // Notifications
            this.SendMvpMsg(Consts.Mvp_PrivateDataAdded, newLaps);
          }
          if (updatedLaps.Count > 0)
          {
            // Notifications
            this.SendMvpMsg(Consts.Mvp_PrivateDataUpdated, updatedLaps);
          }
        }
      }
      catch (Exception ex)
      {
        Logger.Warn(GetType().Name + " : " + ex.Message);
      }
    }

    /// <summary>
    /// Copies car-level display data such as number, pit position, category, colour, team, driver
    /// names, tyre maker and team flags onto every stored lap of each car. Only laps whose values
    /// actually changed are collected.
    /// </summary>
    private void UpdateCarDisplayInfo(List<object> e)
    {
      try
      {
        if (e.IsNullOrEmpty()) return;

        List<Car> carsUpdated = new List<Car>();
        for (int i = 0; i < e.Count; i++)
        {
          WcfMsgSetCars.Results result = e[i] as WcfMsgSetCars.Results;
          if (result != null)
          {
            if (!result.Cars.IsNullOrEmpty())
            {
              carsUpdated.AddRange(result.Cars);
            }
          }
        }

        if (carsUpdated.Count == 0) return;

        // Cars are matched by event, not by session, so laps of any loaded session of the current
        // event are updated.
        long currentEventId = Mdl.SrvContextSelector.CurrentEventId;

        List<LaptimeViewModel> updatedObj = new List<LaptimeViewModel>();

        lock (lockObject)
        {
          // DataByKey maps a car id to that car's list of laps.
          var items = _dataByCar.DataByKey;

          // Caches the display colour per car for this call, so the car/driver service is asked
          // once per car rather than once per lap.
          Dictionary<long, string> colorByCar = new Dictionary<long, string>();

          foreach (var item in carsUpdated)
          {
            // On ne mets pas à jour si la voiture n'est pas dans le bon event
            if (item.EventId != currentEventId) continue;

            // On ne prend que que les voitures individuelles
            if (item.IsSafetyCar) continue;

            if (items.TryGetValue(item.Id, out List<LaptimeViewModel> list))
            {
              if (!list.IsNullOrEmpty())
              {
                foreach (var data in list)
                {
                  bool isChanged = false;

                  if (data.CarNumber != item.CarNumber)
                  {
                    data.CarNumber = item.CarNumber;
                    isChanged = true;
                  }

                  if (data.PitPosition != item.PitPosition)
                  {
                    data.PitPosition = item.PitPosition;
                    isChanged = true;
                  }

                  if (data.Category != item.Category)
                  {
                    data.Category = item.Category;
                    isChanged = true;
                  }

                  // couleur non systématique par lap... sur le car c est un état general.. pas par lap!!!!!!
                  if (!colorByCar.TryGetValue(item.Id, out string displayColor))
                  {
                    var localColor = Mdl.SrvCarDriver.GetCarLocalColor(item.CarNumber);
                    // A local colour set for the car number takes precedence over the colour in
                    // the message.
                    displayColor = Mdl.SrvCarDriver.GetDisplayCarColor(item.Id, !string.IsNullOrEmpty(localColor) ? localColor : item.Color, item.Category);
                    colorByCar[item.Id] = displayColor;
                  }

                  if (data.Color != displayColor)
                  {
                    data.Color = displayColor;
                    isChanged = true;
                  }

                  if (data.TeamName != item.TeamName)
                  {
                    data.TeamName = item.TeamName;
                    isChanged = true;
                  }

                  // Driver names change only on laps that have a positive DriverId and whose
                  // driver appears in the message's driver list.
                  if (item.Drivers != null)
                  {
                    if (data.DriverId > 0)
                    {
                      var updatedDriver = item.Drivers.FirstOrDefault(d => d.Id == data.DriverId);
                      if (updatedDriver != null)
                      {
                        if (data.DriverName != updatedDriver.Name)
                        {
                          data.DriverName = updatedDriver.Name;
                          isChanged = true;
                        }

                        if (data.DriverShortName != updatedDriver.ShortName)
                        {
                          data.DriverShortName = updatedDriver.ShortName;
                          isChanged = true;
                        }
                      }
                    }
                  }

                  if (data.TyreManufacturer != item.TyreManufacturer)
                  {
                    data.TyreManufacturer = item.TyreManufacturer;
                    isChanged = true;
                  }

                  // The two team flags are always written together, even when only one of them
                  // differs.
                  if (data.IsInMyTeam != item.IsInMyTeam || data.IsEnemy != item.IsEnemyToFollow)
                  {
                    data.IsInMyTeam = item.IsInMyTeam;
                    data.IsEnemy = item.IsEnemyToFollow;
                    isChanged = true;
                  }

                  if (isChanged)
                  {
                    updatedObj.Add(data);
                  }
                }
                // Runs once per car with the list built so far, which also holds the changed laps
                // of cars handled earlier in this call.
                SetDataToCollection(updatedObj);
              }
            }
          }
        }

        if (updatedObj.Count > 0)
        {
          this.SendMvpMsg(Consts.Mvp_PrivateDataUpdated, updatedObj);
        }
      }
      catch (Exception ex)
      {
        Logger.Warn(GetType().Name + " : " + ex.Message);
      }
    }

    /// <summary>
    /// The message content is not used: any calculation refresh rebuilds every lap time.
    /// </summary>
    private void RefreshLapsFromCalculation(List<object> e)
    {
      RebuildAllLaptimes();
    }

    /// <summary>
    /// Not wrapped in try/catch, unlike the WCF handlers. A null list returns at once, and entries
    /// that are not CalculationResultArgs are dropped by the type test.
    /// </summary>
    private void ProcessCalculationResults(List<object> e)
    {
      if (e == null)
        return;

      var args = new List<CalculationResultArgs>();
      for (int i = 0; i < e.Count; i++)
      {
        if (e[i] is CalculationResultArgs result)
          args.Add(result);
      }

      var updatedCars = new HashSet<long>();

      for (int i = 0; i < args.Count; i++)
      {
        var item = args[i];

        if (item == null)
          continue;

        // C'est un message pour dire que les calculs sont terminés
        if (item.Result == null)
        {
          // An entry without a Result only signals that calculations have finished. An overall one
          // adds long.MinValue, which RecalculateCars reads as "every car".
          if (item.IsOverallResult)
            updatedCars.Add(long.MinValue);
          
          continue;
        }

        // Each car with a real result is recorded once in the set, however many results it has in
        // the batch.
        updatedCars.Add(item.Result.CarId);

        // Détermine le meilleur lap par categorie dans le scope
        bestCalculationHelper.SetCalculationResult(item.Result, _dataByCar);

        // Update times / lap
        ApplyInOutTimings(item);
      }

      RecalculateCars(updatedCars);

      if (args.Count > 0)
      {
        // The message is sent whenever at least one argument arrived, even if the set is empty,
        // and the list may contain the long.MinValue marker.
        this.SendMvpMsg(Consts.Mvp_CalculationResultsUpdated, updatedCars.ToList());
      }
    }

    /// <summary>
    /// Each lap property receives the dictionary of the same name, although the local variable
    /// names do not match their sources. A lap that is missing from one dictionary gets 0 for that
    /// value.
    /// </summary>
    private void ApplyInOutTimings(CalculationResultArgs e)
    {
      var loopByLaps = e.Result?.InOutResult?.LastInterToInTimeByLap ?? new Dictionary<int, double>();
      var interByLaps = e.Result?.InOutResult?.LastLoopToInTimeByLap ?? new Dictionary<int, double>();
      var interOutByLaps = e.Result?.InOutResult?.OutToFirstInterTimeByLap ?? new Dictionary<int, double>();
      var loopOutByLaps = e.Result?.InOutResult?.OutToFirstLoopTimeByLap ?? new Dictionary<int, double>();

      // Builds the sorted union of lap numbers across the four dictionaries. For example, if lap 5
      // appears only in OutToFirstLoopTimeByLap with 12.3, lap 5 gets OutToFirstLoopTime 12.3 and
      // 0 for the other three.
      var allLaps = new SortedSet<int>();
      foreach (int lapNumber in loopByLaps.Keys) allLaps.Add(lapNumber);
      foreach (int lapNumber in interByLaps.Keys) allLaps.Add(lapNumber);
      foreach (int lapNumber in interOutByLaps.Keys) allLaps.Add(lapNumber);
      foreach (int lapNumber in loopOutByLaps.Keys) allLaps.Add(lapNumber);

      foreach (int lapNumber in allLaps)
      {
        // A failure on one lap is swallowed so the remaining laps still get their timings.
        try
        {
          double lastInterToInTime = 0;
          double lastLoopToInTime = 0;
          double interFirstLoopTime = 0;
          double loopFirstInterTime = 0;
          loopByLaps.TryGetValue(lapNumber, out lastInterToInTime);
          interByLaps.TryGetValue(lapNumber, out lastLoopToInTime);
          interOutByLaps.TryGetValue(lapNumber, out interFirstLoopTime);
          loopOutByLaps.TryGetValue(lapNumber, out loopFirstInterTime);

          // Laps not yet in the local data are skipped. They are not created here.
          var lap = FindLap(e.Result.CarId, lapNumber);
          if (lap == null)
            continue;

          lap.LastInterToInTime = lastInterToInTime;
          lap.LastLoopToInTime = lastLoopToInTime;
          lap.OutToFirstInterTime = interFirstLoopTime;
          lap.OutToFirstLoopTime = loopFirstInterTime;
        }
        catch (Exception)
        {
        }
      }
    }

    /// <summary>
    /// Refreshes tyre lap counts from stored calculation results, either for the listed cars or,
    /// when the long.MinValue marker is present, for every stored non-null result.
    /// </summary>
    private void RecalculateCars(HashSet<long> updatedCars)
    {
      if (updatedCars.IsNullOrEmpty())
        return;

      if (updatedCars.Contains(long.MinValue))
      {
        var results = Mdl.CalculByCarResultManager.GetAllCalculationResultNotNull();
        foreach (var result in results)
        {
          ApplyTyreLapCounts(result);
        }
      }
      else
      {
        foreach (var carId in updatedCars)
        {
          var result = Mdl.CalculByCarResultManager.GetCalculationResult(carId);
          // GetCalculationResult may return null for a car, and ApplyTyreLapCounts ignores a null
          // result.
          ApplyTyreLapCounts(result);
        }
      }
    }

    private void ApplyTyreLapCounts(CalculationResult e)
    {
      if (e != null && !e.LapsCompleted.IsNullOrEmpty())
      {
        foreach (var lc in e.LapsCompleted)
        {
          var lc2 = FindLap(lc.CarId, lc.LapNumber);

          if (lc2 != null)
          {
            // A count of 0 is stored as null, so the view shows no value. For example, 0 becomes
            // null and 7 stays 7.
            lc2.TyreLapCount = lc.TyreLapCount == 0 ? (int?)null : (int?)lc.TyreLapCount;
          }
        }
      }
    }

    /// <summary>
    /// Creates or updates one lap view model per timing lap of the current session. It also
    /// collects driver changes for a separate notification.
    /// </summary>
    private void ApplyLapTimes(List<LapTime> e)
    {
      List<LaptimeViewModel> newLaps = new List<LaptimeViewModel>();
      List<LaptimeViewModel> updatedLaps = new List<LaptimeViewModel>();
      List<(long CarId, Driver Driver)> updatedDrivers = new List<(long CarId, Driver Driver)>();

      long currentSessionId = Mdl.SrvContextSelector.CurrentSessionId;

      if (e.IsNullOrEmpty()) return;

      lock (lockObject)
      {
        foreach (LapTime item in e)
        {
          if (item.SessionId == currentSessionId)
          {
            // This is the retirement lap number for the car; it is compared with each item's lap
            // number to set IsRetired.
            int retiredLap = IsCarRetired(item.CarId, item.SessionId, true);
            bool isUpdate = false;

            LaptimeViewModel lt = FindLap(item.CarId, item.LapNumber);

            // creation
            if (lt == null)
            {
              // Laps for which the factory returns null are skipped and are neither stored nor
              // notified.
              var result = CreateLapTimeViewModel(currentSessionId, item.CarId, item, true, retiredLap == item.LapNumber, false, false);
              if (result == null) continue;

              lt = result;
              newLaps.Add(result);
            }
            else
            {
              isUpdate = true;
              updatedLaps.Add(lt);
            }
            if (item.DriverId != null)
            {
              // The driver is reassigned when the id differs or the name is still empty. Only
              // drivers that SetDriver returns are reported.
              if (lt.DriverId != item.DriverId || string.IsNullOrEmpty(lt.DriverName))
              {
                var driver = SetDriver(lt, item.DriverId ?? 0);
                if (driver != null)
                {
                  updatedDrivers.Add((lt.CarId, driver));
                }
              }
            }
            lt.IsUsed = item.IsUsed;
            lt.IsRetired = retiredLap == item.LapNumber;
            lt.Comment = item.Comment;
            // Lap time arrives in milliseconds, so 83456 becomes 1:23.456. Race time and passing
            // time are replaced only when the lap time differs from the stored one.
            var laptime = TimeSpan.FromMilliseconds(item.Laptime);
            if (lt.LastLaptime != laptime)
            {
              lt.LastLaptime = laptime;
              lt.Racetime = item.RaceTime;
              lt.PassingTime = item.PassingTime;
            }

            var r = GetInOutInfosLapByLap(lt.CarId, lt.SessionId, lt.LapNumber, true, false, true);
            var inob = r == null ? null : r.FirstOrDefault().Value;

            lt.SetInOutTime(inob);

            // Once a timing message covers an extrapolated lap, the lap is marked as real and its
            // data source tag is switched.
            if (lt.IsExtrapolatedLap)
            {
              lt.IsExtrapolatedLap = false;
              lt.LapDataSource = "ModuleTimingTowerLapDataSourceTimingMessages";
            }

            // Calculation results are re-applied only to laps that already existed; new laps skip
            // this step.
            if (isUpdate)
              SetCalculationResult(lt);

            SetDataToCollection(lt);
          }
        }
      }
      if (newLaps.Count > 0)
      {
        // Notifications
        this.SendMvpMsg(Consts.Mvp_PrivateDataAdded, newLaps);
      }
      if (updatedLaps.Count > 0)
      {
        // Notifications
        this.SendMvpMsg(Consts.Mvp_PrivateDataUpdated, updatedLaps);
      }
      if (updatedDrivers.Count > 0)
      {
        // Notifications
        this.SendMvpMsg(Consts.Mvp_PrivateDriverUpdated, updatedDrivers);
      }
    }

    /// <summary>
    /// Spreads retirement info across a car's laps, but only for items whose lap is already in the
    /// local data.
    /// </summary>
    private void ApplyRetiredLaps(List<LapTime> e)
    {
      //Propagate retired lap
      List<LaptimeViewModel> updatedLaps = new List<LaptimeViewModel>();

      long currentSessionId = Mdl.SrvContextSelector.CurrentSessionId;

      if (e.IsNullOrEmpty()) return;

      lock (lockObject)
      {
        foreach (LapTime item in e)
        {
          if (item.SessionId == currentSessionId && FindLap(item.CarId, item.LapNumber) != null)
          {
            // Returns the laps whose retirement state was set. Each one gets its in/out info
            // refreshed.
            var lts = SetCarRetiredInfoInDataByCar(item.CarId, item.LapNumber, item.IsRetired, item.IsRetiredLapNumber);
            if (lts != null)
            {
              foreach (var lt in lts)
              {
                var inob = GetInOutInfosLapByLap(lt.CarId, lt.SessionId, lt.LapNumber, true, false, false)?.FirstOrDefault().Value;
                lt.SetInOutTime(inob);

                // Several items can return the same lap, so each lap is listed only once for the
                // notification.
                if (!updatedLaps.Contains(lt))
                  updatedLaps.Add(lt);
              }
            }
            // Runs per item with the accumulated list, so laps from earlier items are stored
            // again.
            SetDataToCollection(updatedLaps);
          }
        }
      }
      if (updatedLaps.Count > 0)
      {
        // Notifications
        this.SendMvpMsg(Consts.Mvp_PrivateDataUpdated, updatedLaps);
      }
    }

    /// <summary>
    /// e is not checked for null. The first Retired race item in any message triggers one full
    /// retirement update, and scanning stops there.
    /// </summary>
    private void HandleRaceItems(List<object> e)
    {
      for (int i = 0; i < e.Count; i++)
      {
        WcfMsgSetRaceItems.Results result = e[i] as WcfMsgSetRaceItems.Results;
        if (result != null)
        {
          if (!result.RaceItems.IsNullOrEmpty())
          {
            if (result.RaceItems.Any(r => r.ItemType == ItemType.Retired))
            {
              UpdateAllRetiredCarsAndLaps();
              return;
            }
          }
        }
      }
    }

    #endregion Private Event handlers
  }
}
