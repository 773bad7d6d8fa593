using System;
using System.Collections.Generic;
using System.Linq;
using LorroRix.Client.ObjectData.ViewModel;
using static LorroRix.Client.ModelMetier.Service.ServiceMsg;

namespace LorroRix.Client.ModelMetier.Service;

public partial class ServiceTimes
{
	/// <summary>
	/// Marks, car by car and in lap order, the rows that improved the car's best lap, sectors,
	/// loops and extra sections.
	/// </summary>
	private void InitCarBestTimes()
	{
		try
		{
			lock (lockObject)
				foreach (var laps in _dataByCar.SafeDataByKeyCopy.Values)
				{
					TimeSpan? bestLap = null;
					TimeSpan?[] sectors = new TimeSpan?[10], loops = new TimeSpan?[49], xtras = new TimeSpan?[10];
					foreach (var lap in laps.Where(l => !l.IsExtrapolatedLap).OrderBy(l => l.LapNumber))
						UpdateImprovedFlags(lap, ref bestLap, sectors, loops, xtras);
				}
		}
		catch (Exception e)
		{
			Logger.Warn($"InitCarBestTimes: {e.Message}");
		}
	}

	/// <summary>Shows on the row the calculation result of its car.</summary>
	private void SetCalculationResult(LaptimeViewModel vm)
	{
		var result = Mdl.SrvCalcul.CalculResultByCarManager.GetCalculationResult(vm.CarId);
		vm.InterTime.SetInterTimeCalculationResult(result);
		vm.LoopTime.SetLoopTimeCalculationResult(result);
		vm.Speeds.SetSpeedAcCalculationResult(result);
		vm.XtraSectionTime.SetInterTimeCalculationResult(result);
	}

	/// <summary>
	/// Reads again from the lap times which lap each car retired on, and marks the rows.
	/// </summary>
	private void UpdateAllRetiredCarsAndLaps()
	{
		long sessionId = Mdl.SrvContextSelector.CurrentSessionId;
		var changed = new List<LaptimeViewModel>();
		lock (lockObject)
			foreach (long carId in _dataByCar.SafeDataByKeyCopy.Keys)
			{
				int retiredLap = GetAllLapTimesByCarAndSession(carId, sessionId)?.Where(l => l.IsRetired).Select(l => l.IsRetiredLapNumber).DefaultIfEmpty(0).Max() ?? 0;
				SetIsRetiredCarManager(carId, retiredLap);
				var rows = SetCarRetiredInfoInDataByCar(carId, 0, retiredLap > 0, retiredLap);
				if (rows != null) changed.AddRange(rows);
			}
		if (changed.Count > 0)
			SendMvpMsg(MsgUpdateLaptime, changed);
	}
}
