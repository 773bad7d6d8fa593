/*
 * Extension methods that read a car's laps, drivers and results from the shared manager
 * singletons, keyed by the car's Id. Every lap query needs a positive Id and otherwise returns a
 * neutral default (false, null, -1 or 0) without touching the lap store. The lap methods treat the
 * last element of the sequence ManagerLap returns as the newest lap.
 */
using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.Core;

public static class CarExtensions
{
	public static bool IsValid(this ISeCar c)
	{
		if (c.Id > 0)
		{
			// A car counts as valid only with a positive Id and at least one stored lap; a null or
			// empty lap set both give false.
			var laps = ManagerLap.Instance.GetValues(c.Id);
			if (laps is null)
			{
				return false;
			}
			return laps.Any();
		}
		return false;
	}

	public static IEnumerable<ISeLap>? Laps(this ISeCar c)
	{
		if (c.Id > 0)
		{
			return ManagerLap.Instance.GetValues(c.Id);
		}
		return null;
	}

	public static ISeLap? GetLap(this ISeCar c, int lapNum)
	{
		ISeLap? l = null;
		if (c.Id > 0)
		{
			l = ManagerLap.Instance.GetValue(c.Id, lapNum);
		}
		return l;
	}

	public static int CurrentLapNumber(this ISeCar c)
	{
		int cln = -1;
		if (c.Id > 0)
		{
			var laps = ManagerLap.Instance.GetValues(c.Id);
			if (laps != null && laps.Any())
			{
				// Example: if the last lap is 5 and still running the result is 5, and if lap 5 is
				// finished it is 6. A null last lap fails the lifted comparison and leaves -1.
				ISeLap? l = laps.Last();
				if (l?.LapNumber >= 0)
					cln = l.IsCurrentRunningLap ? l.LapNumber : l.LapNumber + 1;
			}
		}
		return cln;
	}

	public static int GetLastCompletedLapNumber(this ISeCar c)
	{
		int cln = c.CurrentLapNumber();
		// Current lap 6 gives 5, while -1 (no laps) and 0 both give 0.
		return cln <= 0 ? 0 : cln - 1;
	}

	public static long GetFirstValidDriver(this ISeCar c)
	{
		long id_use = -1, id_prov = -1, id_other = -1;

		// Drivers are ranked as: has a ProviderId and is in use, then has a ProviderId only, then
		// the rest. Within a rank the last matching driver wins because each hit overwrites, and
		// -1 is returned for a car with no drivers.
		foreach (ISeDriver d in c.Drivers)
		{
			if (d.ProviderId is not null && d.IsUsed)
				id_use = d.Id;
			else if (d.ProviderId is not null)
				id_prov = d.Id;
			else
				id_other = d.Id;
		}

		if (id_use != -1)
			return id_use;
		if (id_prov != -1)
			return id_prov;
		return id_other;
	}

	public static string GetDriverName(this ISeCar c, long id)
	{
		string name = string.Empty;
		if (id > 0)
		{
			foreach (ISeDriver d in c.Drivers)
			{
				if (d.Id == id)
				{
					name = d.Name;
					break;
				}
			}
		}

		return name;
	}

	public static bool GetLastPassing(this ISeCar c, out double raceTime, out long passingTimeMs, out int lap, out int sector)
	{
		bool result = false;
		raceTime = 0;
		lap = 1;
		sector = 0;
		passingTimeMs = 0;
		if (c.Id > 0)
		{
			var laps = ManagerLap.Instance.GetValues(c.Id);
			if (laps != null)
			{
				// Only the newest lap is examined. A running lap, or one without positive race and
				// passing times, gives false with lap left at 1; on success sector is set to
				// int.MaxValue.
				ISeLap? l = laps.LastOrDefault();
				if (l?.LapNumber >= 0 && l.RaceTime > 0 && l.PassingTimeMs > 0 && !l.IsCurrentRunningLap)
				{
					lap = l.LapNumber;
					raceTime = l.RaceTime;
					passingTimeMs = l.PassingTimeMs;
					sector = int.MaxValue;
					result = true;
				}
			}
		}
		return result;
	}

	public static bool GetLastLapPassing(this ISeCar c, out double raceTime, out long passingTimeMs, out int lap)
	{
		bool result = false;
		raceTime = 0;
		lap = 0;
		passingTimeMs = 0;
		if (c.Id > 0)
		{
			long carId = c.Id;
			var laps = ManagerLap.Instance.GetValues(carId);
			if (laps != null && laps.Count() > 1)
			{
				ISeLap? lastLap = null;
				// Looks laps up by number from the lap count down to 1 and takes the first that is
				// not running and has a positive race time; lap 0 is never checked, and fewer than
				// two stored laps give false.
				for (int i = laps.Count(); i > 0; i--)
				{
					ISeLap? l = ManagerLap.Instance.GetValue(carId, i);
					if (l is not null && !l.IsCurrentRunningLap && l.RaceTime > 0)
					{
						lastLap = l;
						break;
					}
				}
				if (lastLap is not null && lastLap.LapNumber >= 0 && lastLap.RaceTime > 0 && lastLap.PassingTimeMs > 0)
				{
					lap = lastLap.LapNumber;
					raceTime = lastLap.RaceTime;
					passingTimeMs = lastLap.PassingTimeMs;
					result = true;
				}
			}
		}
		return result;
	}

	public static bool TryGetPassing(this ISeCar c, int lapNumber, int sectorNumber, out double raceTime, out long passingTimeMs)
	{
		bool result = false;
		raceTime = 0;
		passingTimeMs = 0;
		if (c.Id > 0)
		{
			long carId = c.Id;
			ISeLap? lap = ManagerLap.Instance.GetValue(carId, lapNumber);
			// Only sector 0 or lower is handled, so any positive sector returns false. Lap 1 or
			// lower succeeds with zero times and needs no lap data.
			if (sectorNumber <= 0)
			{
				if (lapNumber > 1)
				{
					if (lap is not null && lap.RaceTime > 0 && lap.PassingTimeMs > 0)
					{
						raceTime = lap.RaceTime;
						passingTimeMs = lap.PassingTimeMs;
						result = true;
					}
				}
				else
				{
					result = true;
					raceTime = 0;
					passingTimeMs = 0;
				}
			}
		}
		return result;
	}

	public static double GetAverageLaptime(this ISeCar c)
	{
		double averageLaptime = -1;
		// Results are keyed by CarId, so this finds one only if the car's Id matches it; -1 means
		// no result or no moving average yet.
		var carResult = ManagerCarResults.Instance.GetValue((ulong)c.Id);
		if (carResult is not null && carResult.MovingAverageLaptime.HasValue)
			averageLaptime = carResult.MovingAverageLaptime.Value;
		return averageLaptime;
	}
}
