/*
 * Keeps the client's lap time view models, grouped by car in _dataByCar, in step with message
 * traffic, and answers lap, current-lap and retirement queries. The constructor maps each data
 * message to a handler in ProcessActions and then starts ProcessTimer. OnMvpMsgreceived queues
 * data messages as name/argument pairs for that loop to dispatch, handles mode and selection
 * changes directly, and applies car and driver deletions inline under lockObject. Requests go to
 * the server through Mdl.SrvWcfClient, either fire-and-forget or synchronously. Reads go to
 * LapTimeMng, optionally narrowed by the current race-time filter.
 */
using System;
using static LorroRix.Client.ModelMetier.Service.ServiceMsg;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ModelMetier.Service.Helpers;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.Service;

public partial class ServiceTimes : ServiceWithCustomColumnBase<LaptimeViewModel>, IServiceTimes
{
	/// <summary>
	/// Guards the multi-step work on _dataByCar: delete scans, driver clearing and the current-lap
	/// lookup. Taking it keeps a scan and the change that follows from interleaving.
	/// </summary>
	private readonly object lockObject = new();
	/// <summary>
	/// Per-car "current lap is used" flag. A missing key means the flag was never set, which
	/// GetCurrentLapIsUsedFlag reports as null.
	/// </summary>
	private readonly ConcurrentDictionary<long, bool> currentLapIsUsedFlags;
	/// <summary>
	/// Maps car id to the lap number on which the car retired. Zero is never stored, because
	/// SetIsRetiredCarManager removes the entry instead, so a missing key reads as 0 (not retired).
	/// </summary>
	private readonly ConcurrentDictionary<long, int> retiredLapNumbers;
	private readonly BestCalculationResultHelper bestCalculationHelper;
	public ServiceTimes()
	{
		SuspendProcessLoop = true;
		// Built from the manager properties, which read Mdl, so Mdl must already be usable while
		// the constructor runs.
		bestCalculationHelper = new BestCalculationResultHelper(LapTimeMng, InterMng, Logger);
		currentLapIsUsedFlags = new ConcurrentDictionary<long, bool>();
		retiredLapNumbers = new ConcurrentDictionary<long, int>();
		GroupMessageList.Add(MsgExtrapolatedLaps);
		GroupMessageList.Add(MsgCalculationResults);

		// Every message name queued in OnMvpMsgreceived has exactly one entry here. Fourteen names
		// are queued and fourteen are mapped.
		ProcessActions.Add(MsgExtrapolatedLaps, ApplyExtrapolatedLaps);
		ProcessActions.Add(MsgInterTimes, ApplyInterTimes);
		ProcessActions.Add(MsgLoopTimes, ApplyLoopTimes);
		ProcessActions.Add(MsgSpeedAcLoopTimes, ApplySpeedAccLoopTimes);
		ProcessActions.Add(MsgInOutTimes, ProcessInOutTimes);
		ProcessActions.Add(MsgSpeedAcs, ProcessSpeedAcs);
		ProcessActions.Add(MsgLapTimes, ProcessLapTimeResults);
		ProcessActions.Add(MsgCars, UpdateCarDisplayInfo);
		ProcessActions.Add(MsgCalculationResults, ProcessCalculationResults);
		ProcessActions.Add(MsgCalculationRefresh, RefreshLapsFromCalculation);
		ProcessActions.Add(MsgRaceItems, HandleRaceItems);
		ProcessActions.Add(MsgSessionChanged, OnRebuildLaptimes);
		ProcessActions.Add(MsgTmSimulation, OnReadyStartManualChanged);
		ProcessActions.Add(MsgRaceItemsDeleted, OnRaceItemsDeleted);

		// These five are handled directly in OnMvpMsgreceived and are never queued.
		SubscribeMvpMsg(MsgStopWorkingMode, MsgPriority.Major);
		SubscribeMvpMsg(MsgReStartWorkingMode, MsgPriority.Major);
		SubscribeMvpMsg(MsgMasterSelectionChanged, MsgPriority.Major);
		SubscribeMvpMsg(MsgContextSelectCarChanged, MsgPriority.Major);
		SubscribeMvpMsg(MsgContextSelectDriverChanged, MsgPriority.Major);

		// Most of these are queued. MsgDeleteCars and MsgDeleteDrivers are handled inline, and
		// MsgCalculationRefresh is queued despite its Major priority.
		SubscribeMvpMsg(MsgInOutTimes);
		SubscribeMvpMsg(MsgRaceItemsDeleted);
		SubscribeMvpMsg(MsgInterTimes);
		SubscribeMvpMsg(MsgLoopTimes);
		SubscribeMvpMsg(MsgSpeedAcLoopTimes);
		SubscribeMvpMsg(MsgLapTimes);
		SubscribeMvpMsg(MsgSpeedAcs);
		SubscribeMvpMsg(MsgCalculationResults);
		SubscribeMvpMsg(MsgDeleteCars);
		SubscribeMvpMsg(MsgDeleteDrivers);
		SubscribeMvpMsg(MsgCalculationRefresh, MsgPriority.Major);
		SubscribeMvpMsg(MsgExtrapolatedLaps);
		SubscribeMvpMsg(MsgCars);
		SubscribeMvpMsg(MsgRaceItems);
		SubscribeMvpMsg(MsgSessionChanged);
		SubscribeMvpMsg(MsgTmSimulation);

		// Started last, so the loop only runs once all handlers are registered.
		ProcessTimer.Start();
	}

	public ILapTimeManager LapTimeMng => Mdl.LapTimeManager;
	public IInOutManager InOutMng => Mdl.InOutManager;
	public IInterTimeManager InterMng => Mdl.InterManager;

	public ISpeedAcManager SpeedMng => Mdl.SpeedAcManager;
	public IList<LaptimeViewModel> DataLaps => _dataByCar.SafeDataCopy;
	public bool IsInitializingData => IsInitializing;

	public override void OnMvpMsgreceived(string message, object args)
	{
		base.OnMvpMsgreceived(message, args);
		try
		{
			switch (message)
			{
				case MsgStopWorkingMode:
					StopProcessTask();
					break;
				case MsgReStartWorkingMode:
					// Restart runs in this order: stop the task, reinitialise the queue, reset the
					// best-calculation helper, then start the timer again. The loop therefore
					// resumes only after state has been reset.
					StopProcessTask();
					ReInitMessageQueue();
					bestCalculationHelper.Reset();
					ProcessTimer.Start();
					break;
				case MsgMasterSelectionChanged:
				case MsgContextSelectCarChanged:
				case MsgContextSelectDriverChanged:
					// Selection changes rebuild all laps synchronously instead of going through
					// the queue.
					RebuildAllLaptimes();
					break;
				case MsgExtrapolatedLaps:
				case MsgInterTimes:
				case MsgLoopTimes:
				case MsgSpeedAcLoopTimes:
				case MsgInOutTimes:
				case MsgSpeedAcs:
				case MsgLapTimes:
				case MsgCars:
				case MsgCalculationResults:
				case MsgCalculationRefresh:
				case MsgRaceItems:
				case MsgSessionChanged:
				case MsgTmSimulation:
				case MsgRaceItemsDeleted:
					// Stored as a name/argument pair; the process loop later finds the handler by
					// name in ProcessActions.
					TryAddToMsQueue(new KeyValuePair<string, object>(message, args));
					break;
				// If args is not the expected result type or CarIds is empty, no case matches and
				// the message is ignored.
				case MsgDeleteCars when args is WcfMsgDeleteCars.Results msg && !msg.CarIds.IsNullOrEmpty():
					var toDelete = new List<LaptimeViewModel>();
					lock (lockObject)
					{
						foreach (var laptimeViewModel in _dataByCar.SafeDataCopy)
						{
							if (msg.CarIds.Contains(laptimeViewModel.CarId))
								toDelete.Add(laptimeViewModel);
						}

						if (toDelete.Count > 0)
							RemoveDataToCollection(toDelete);
					}
					// Sent after the lock is released, even when toDelete is empty.
					SendMvpMsg(MsgRemoveLaptime, toDelete);
					break;
				case MsgDeleteDrivers when args is WcfMsgDeleteDrivers.Results msg && !msg.DriverIds.IsNullOrEmpty():
					lock (lockObject)
					{
						var tmp = new List<LaptimeViewModel>();
						// Laps are not removed. Their driver fields are blanked in place, so each
						// lap stays attached to its car.
						foreach (var laptimeViewModel in _dataByCar.SafeDataCopy)
						{
							if (msg.DriverIds.Contains(laptimeViewModel.DriverId))
							{
								laptimeViewModel.DriverId = 0;
								laptimeViewModel.DriverName = string.Empty;
								laptimeViewModel.DriverShortName = string.Empty;
								tmp.Add(laptimeViewModel);
							}
						}

						if (tmp.Count > 0)
						{
							// The collection update and notification happen only when at least one
							// lap changed.
							SetDataToCollection(tmp);
							SendMvpMsg(MsgUpdateLaptime, tmp);
						}
					}
					break;
			}
		}
		catch (Exception e)
		{
			// Any failure is logged and the message is dropped, so it is not retried.
			Logger.Warn($"OnMvpMsgreceived: {e.Message}");
		}
	}

	/// <summary>
	/// Non-positive car ids are ignored. Otherwise the flag is stored and a (carId, isUsed) tuple
	/// is broadcast.
	/// </summary>
	public void SetCurrentLapIsUsedFlag(long carId, bool isUsed)
	{
		if (carId <= 0)
			return;

		currentLapIsUsedFlags[carId] = isUsed;
		SendMvpMsg(MsgUpdateLaptimeIsUsedFlag, (carId, isUsed));
	}

	/// <summary>
	/// Three-state result: false for a non-positive id, null when no flag was ever set, otherwise
	/// the stored value.
	/// </summary>
	public bool? GetCurrentLapIsUsedFlag(long carId)
	{
		if (carId <= 0)
			return false;

		if (currentLapIsUsedFlags.TryGetValue(carId, out var isUsed))
			return isUsed;

		return null;
	}

	/// <summary>
	/// Results are not returned here; the answer arrives later as a message. Send failures are only
	/// logged.
	/// </summary>
	public void AskAllLapTimes(long id, bool isSessionId, bool synchrone = false)
	{
		try
		{
			if (!synchrone)
				Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgGetAllLapTimes(new WcfMsgGetAllLapTimes.Arguments(id, isSessionId)));
			else
				Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgGetAllLapTimes(new WcfMsgGetAllLapTimes.Arguments(id, isSessionId)));
		}
		catch (Exception e)
		{
			Mdl.Logger.Warn(e);
		}
	}

	public void AskAllLapTimesByCarAndSession(long carId, long sessionId, bool synchrone = false)
	{
		try
		{
			if (!synchrone)
				Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgGetAllLapTimesByCarAndSession(new WcfMsgGetAllLapTimesByCarAndSession.Arguments(carId, sessionId)));
			else
				Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgGetAllLapTimesByCarAndSession(new WcfMsgGetAllLapTimesByCarAndSession.Arguments(carId, sessionId)));
		}
		catch (Exception e)
		{
			Mdl.Logger.Warn(e);
		}
	}

	/// <summary>
	/// Returns laps only for a synchronous call that reports success. Asynchronous sends, failures
	/// and null or empty input all return null.
	/// </summary>
	public LapTime[] AskSetLapTimes(IEnumerable<LapTime> lapTimes, bool isRetiredUpdate = false, bool isAddedByApi = false, bool synchrone = false)
	{
		if (lapTimes.IsNullOrEmpty()) return null;
		try
		{
			var msgtosend = new WcfMsgSetLapTimes(new WcfMsgSetLapTimes.Arguments(lapTimes.ToArray(), Mdl.InstanceID, isRetiredUpdate, isAddedByApi));
			if (!synchrone)
				Mdl.SrvWcfClient.SendWcfMsg(msgtosend);
			else
			{
				var res = Mdl.SrvWcfClient.SendWcfMsgSynchrone(msgtosend);
				if (res.IsSynchroneCall && res.SendMsgSuccess)
				{
					var rstSync = res.ResultMessage as WcfMsgSetLapTimes;
					return rstSync?.Result?.LapTimes;
				}
			}
		}
		catch (Exception e)
		{
			Mdl.Logger.Warn(e);
		}

		return null;
	}

	public void AskDeleteLapTimes(IEnumerable<long> ids)
	{
		if (ids.IsNullOrEmpty()) return;
		try
		{
			Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgDeleteLapTimes(new WcfMsgDeleteLapTimes.Arguments(ids.ToArray(), Mdl.InstanceID)));
		}
		catch (Exception e)
		{
			Mdl.Logger.Warn(e);
		}
	}

	/// <summary>
	/// When the filter is on, the laps pass through SrvRaceTime.FilterByRaceTime.
	/// </summary>
	public IEnumerable<LapTime> GetAllLapTimesBySession(long sessionId, bool useRaceTimeFilter = true)
	{
		var res = LapTimeMng.GetLapTimeBySession(sessionId);
		return useRaceTimeFilter ? Mdl.SrvRaceTime.FilterByRaceTime(res) : res;
	}

	public IEnumerable<LapTime> GetAllLapTimesByCar(long carId, bool useRaceTimeFilter = true)
	{
		var res = LapTimeMng.GetAllLapTimeByCar(carId);
		return useRaceTimeFilter ? Mdl.SrvRaceTime.FilterByRaceTime(res) : res;
	}

	/// <summary>
	/// Takes the highest lap number among laps with a positive Laptime. For example, laps 1 (90 s),
	/// 2 (88 s) and 3 (0) give 2. No qualifying lap gives 0.
	/// </summary>
	public int GetLastRealLapNumber(long carId, long sessionId, bool useRaceTimeFilter = true)
	{
		IEnumerable<LapTime> lptm = null;
		if (useRaceTimeFilter)
		{
			var raceTime = Mdl.SrvRaceTime.CurrentRaceTimeFilter;
			lptm = LapTimeMng.GetAllLapTimeByCarFilteredByRaceTime(carId, sessionId, raceTime, false);
		}
		else
			lptm = GetAllLapTimesByCarAndSession(carId, sessionId, false);
		int lastLapNumber = 0;
		if (lptm != null)
			foreach (var l in lptm)
			{
				if (l.LapNumber > lastLapNumber && l.Laptime > 0)
					lastLapNumber = l.LapNumber;
			}
		return lastLapNumber;
	}

	public IEnumerable<LapTime> GetAllLapTimesByCarAndSession(long carId, long sessionId, bool useRaceTimeFilter = true)
	{
		// When filtering is off, double.MaxValue is passed in place of the current race-time
		// filter. The result is copied to an array.
		var res = LapTimeMng.GetAllLapTimeByCarFilteredByRaceTime(carId, sessionId, useRaceTimeFilter ? Mdl.SrvRaceTime.CurrentRaceTimeFilter : double.MaxValue, false);
		return res?.ToArray();
	}

	public LapTime GetLapTimeByCarSessionAndLapNumber(long carId, long sessionId, int lapNum)
	{
		return LapTimeMng.GetAllLapTimeByCarSessionLapNumber(carId, sessionId, lapNum);
	}

	public IEnumerable<LaptimeViewModel> GetLaptimeViewModelsForCar(long carId)
	{
		if (carId <= 0)
			return null;
		try
		{
			// Returns a new list ordered by lap number, not the stored list.
			if (_dataByCar.TryGetValue(carId, out var laps))
				return [.. laps.OrderBy(x => x.LapNumber)];

			return null;
		}
		catch (Exception e)
		{
			Logger.Warn($"GetLaptimeViewModelsForCar: {e.Message}");
			return null;
		}
	}

	/// <summary>
	/// The current lap is the last real lap in the current session plus one. For example, if lap 12
	/// is the last with a time, the method searches backwards for lap 13. -1 is returned only for a
	/// bad id or an exception.
	/// </summary>
	public (LaptimeViewModel laptime, int lapNumber) GetCurrentLaptimeViewModelForCar(long carId)
	{
		if (carId <= 0)
			return (null, -1);
		try
		{
			lock (lockObject)
			{
				var curLapNumber = GetLastRealLapNumber(carId, Mdl.SrvContextSelector.CurrentSessionId, true);
				curLapNumber++;

				if (_dataByCar.TryGetValue(carId, out var laps))
				{
					if (laps.IsNullOrEmpty())
						return (null, curLapNumber);

					for (int i = laps.Count - 1; i >= 0; i--)
					{
						var l = laps[i];
						if (l.LapNumber == curLapNumber)
							return (l, curLapNumber);
					}
				}

				return (null, curLapNumber);
			}
		}
		catch (Exception e)
		{
			Logger.Warn($"GetCurrentLaptimeViewModelForCar: {e.Message}");
			return (null, -1);
		}
	}

	public LaptimeViewModel GetLaptimeViewModelByCarSessionLapNumber(long carId, long sessionId, int lapNumber)
	{
		if (carId <= 0 || sessionId <= 0 || lapNumber <= 0)
			return null;

		try
		{
			// sessionId is only checked for being positive; the lookup itself uses the car and lap
			// number.
			return FindLap(carId, lapNumber);
		}
		catch (Exception e)
		{
			Logger.Warn($"GetLaptimeViewModelByCarSessionLapNumber: {e.Message}");
			return null;
		}
	}

	/// <summary>
	/// Reads only retiredLapNumbers and returns the stored retired lap, or 0.
	/// </summary>
	public int IsCarRetired(long carId, long sessionId, bool useRaceTimeFilter = true)
	{
		if (carId <= 0)
			return 0;
		try
		{
			retiredLapNumbers.TryGetValue(carId, out var isRetiredLap);
			return isRetiredLap;
		}
		catch (Exception e)
		{
			Logger.Warn($"IsCarRetired: {e.Message}");
			return 0;
		}
	}

	public void ClearIsRetiredCarManager()
	{
		try { retiredLapNumbers.Clear(); }
		catch (Exception e) { Logger.Warn($"ClearIsRetiredCarManager: {e.Message}"); }
	}
	/// <summary>
	/// Zero means "not retired". For a car storing 30: passing 0 removes the entry and passing 32
	/// replaces it. For a car with no entry, passing 0 does nothing.
	/// </summary>
	public void SetIsRetiredCarManager(long carId, int isRetiredLapNumber)
	{
		try
		{
			if (retiredLapNumbers.TryGetValue(carId, out var oldIsRetiredLapNumber))
			{
				//Have to be deleted
				if (isRetiredLapNumber == 0)
					retiredLapNumbers.TryRemove(carId, out _);
				else //Have to be updated
					retiredLapNumbers.TryUpdate(carId, isRetiredLapNumber, oldIsRetiredLapNumber);
			}
			else if (isRetiredLapNumber != 0) //Have to be created
				retiredLapNumbers.TryAdd(carId, isRetiredLapNumber);
		}
		catch (Exception e) { Logger.Warn($"ClearIsRetiredCarManager: {e.Message}"); }
	}

	/// <summary>
	/// Walks laps from last to first, skipping extrapolated laps and laps below startLapNumber.
	/// Only the lap equal to isRetiredLapNumber is marked retired, and retirement is cleared on the
	/// others. Only changed laps are returned. For example, with start 10 and retired lap 15, lap
	/// 15 is set and laps 10–14 and 16 onward are cleared. An unknown car yields an empty list, and
	/// an empty lap list yields null.
	/// </summary>
	public IEnumerable<LaptimeViewModel> SetCarRetiredInfoInDataByCar(long carId, int startLapNumber, bool isRetired, int isRetiredLapNumber)
	{
		if (carId <= 0)
			return null;
		try
		{
			var toret = new List<LaptimeViewModel>();
			if (_dataByCar.TryGetValue(carId, out var laps))
			{
				if (laps.IsNullOrEmpty())
					return null;

				for (int i = laps.Count - 1; i >= 0; i--)
				{
					var l = laps[i];
					if (l.IsExtrapolatedLap || startLapNumber > l.LapNumber)
						continue;

					if (isRetired && l.LapNumber == isRetiredLapNumber)
					{
						if (!l.IsRetired)
						{
							l.IsRetired = true;
							toret.Add(l);
						}
					}
					else
					{
						if (l.IsRetired)
						{
							l.IsRetired = false;
							toret.Add(l);
						}
					}
				}

			}
			return toret;
		}
		catch (Exception e)
		{
			Logger.Warn($"IsCarRetired: {e.Message}");
			return null;
		}
	}
	/// <summary>
	/// Uses the current session and is true when a stored retired lap number is above zero.
	/// </summary>
	public bool IsCarRetired(long carId)
	{
		var ssID = Mdl.SrvContextSelector.CurrentSessionId;
		return IsCarRetired(carId, ssID) > 0;
	}
}
