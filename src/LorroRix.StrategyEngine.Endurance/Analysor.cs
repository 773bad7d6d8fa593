/*
 * Computes per-car strategy figures for an endurance race from the finished laps held by the
 * engine's lap manager, plus the car and global parameters. AnalyseCars runs AnalyseOneCar on each
 * car. That first reduces the car's laps to last-lap, pit-in and pit-out markers, then derives lap
 * time, pit lap times, stint, remaining and final-stop values in a fixed order, each stored in the
 * car's Var for later steps. The highest last-lap racetime across cars becomes the global current
 * racetime, and a second pass recomputes each car's lost time against it.
 */
using LorroRix.StrategyEngine.Core;
using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.Endurance
{
	internal static class Analysor
	{
		#region PUBLIC METHODS

		public static void AnalyseCars(IEnumerable<ContextCar> carsCtx, ContextGlobal globalCtx)
		{
			// Starts at negative infinity so any car's value replaces it; with no cars the global
			// current racetime ends up as negative infinity.
			double maxRacetime = double.NegativeInfinity;

			// Analyse cars
			foreach (ContextCar carCtx in carsCtx)
			{
				// AnalyseOneCar computes lost time against the current racetime left from the
				// previous call, so the second loop below overwrites it once the new maximum is
				// known.
				AnalyseOneCar(carCtx, globalCtx);

				if (carCtx.Var.LastLapRacetime > maxRacetime)
					maxRacetime = carCtx.Var.LastLapRacetime;
			}

			// Update global
			globalCtx.Var.CurrentRacetime = maxRacetime;

			// Post analysis (need to know current racetime)
			foreach (ContextCar carCtx in carsCtx)
			{
				// car.CurrentStintLostedTime
				carCtx.Var.CurrentStintLostedTime = GetCurrentStintLostedTime(carCtx, globalCtx);
			}
		}

		#endregion

		#region PRIVATE METHODS

		/// <summary>
		/// Reduces the car's laps to independent maxima: last racetime, lap number, passing time
		/// and the pit-in and pit-out values are each the largest seen, not necessarily from the
		/// same lap. Only finished laps with a positive number and lap time count. A car with no
		/// object, an id of 0 or less, or no laps gets all zeros and a retired lap of -1.
		/// </summary>
		private static void AnalyseExistingLaps(ContextCar carCtx)
		{
			VariablesCar varCtx = carCtx.Var;
			double lastLapRacetime = 0;
			int lastLapNum = 0;
			double lastOutRacetime = 0;
			double lastInRacetime = 0;
			int lastOutLapNum = 0;
			int lastInLapNum = 0;
			long lastLapPassingtimeMs = 0;
			int retiredLapNum = -1;
			int pitstopDoneCount = 0;

			if (carCtx.CarObj != null && carCtx.CarObj.Id > 0)
			{
				long carId = carCtx.CarObj.Id;
				IEnumerable<ISeLap> laps = StrategyEngineEndurance.Instance.MngLaps.GetValues(carId);
				if (laps != null)
				{
					foreach (ISeLap lap in laps)
					{
						if (lap.IsCurrentRunningLap == false && lap.LapNumber > 0 && lap.Laptime > 0)
						{
							double lapRacetime = lap.RaceTime;
							lastLapRacetime = Math.Max(lastLapRacetime, lapRacetime);
							lastLapNum = Math.Max(lastLapNum, lap.LapNumber);
							lastLapPassingtimeMs = Math.Max(lastLapPassingtimeMs, lap.PassingTimeMs);

							if (lap.PitInRacetime > 0)
							{
								lastInRacetime = Math.Max(lastInRacetime, lap.PitInRacetime);
								lastInLapNum = Math.Max(lastInLapNum, lap.LapNumber);
							}
							if (lap.PitOutRacetime > 0)
							{
								lastOutRacetime = Math.Max(lastOutRacetime, lap.PitOutRacetime);
								lastOutLapNum = Math.Max(lastOutLapNum, lap.LapNumber);
							}

							pitstopDoneCount = Math.Max(pitstopDoneCount, lap.NbPitStop);
						}

						// Retirement is checked outside the finished-lap filter, so the running
						// lap can set it; the last retired lap in enumeration order wins.
						if (lap.IsRetired == true)
						{
							retiredLapNum = lap.LapNumber;
						}
					}
				}
			}

			varCtx.LastLapRacetime = lastLapRacetime;
			varCtx.LastLapNumber = lastLapNum;
			varCtx.LastLapPassingtimeMs = lastLapPassingtimeMs;
			varCtx.LastInRacetime = lastInRacetime;
			varCtx.LastInLapNumber = lastInLapNum;
			varCtx.LastOutRacetime = lastOutRacetime;
			varCtx.LastOutLapNumber = lastOutLapNum;
			varCtx.PitstopDoneCount = pitstopDoneCount;
			varCtx.RetiredLapNumber = retiredLapNum;
		}

		/// <summary>
		/// The order matters because each getter reads Var fields written by earlier lines, e.g.
		/// the pit lap times need TrackInTime and TrackOutTime, which need LapTime.
		/// </summary>
		private static void AnalyseOneCar(ContextCar carCtx, ContextGlobal globalCtx)
		{
			// Update cars
			// car.LastLapRacetime, car.LastLapNumber
			// car.LastOutRacetime, car.LastOutLapNumber, car.LastInRacetime, car.LastInLapNumber
			AnalyseExistingLaps(carCtx);

			// car.LapTime
			carCtx.Var.LapTime = GetLaptime(carCtx);

			// car.TrackInTime, car.TrackOutTime
			carCtx.Var.TrackInTime = GetTrackInTime(carCtx, globalCtx);
			carCtx.Var.TrackOutTime = GetTrackOutTime(carCtx, globalCtx);

			// car.InLaptime, car.OutLaptime, car.LastInLaptime, car.LastOutLaptime
			carCtx.Var.InLaptime = GetInLaptime(carCtx, globalCtx);
			carCtx.Var.OutLaptime = GetOutLaptime(carCtx, globalCtx);
			carCtx.Var.LastInLaptime = GetInLaptime(carCtx, globalCtx, true);
			carCtx.Var.LastOutLaptime = GetOutLaptime(carCtx, globalCtx, true);

			// FullStint: car.FullStintLapCount, car.FullStintTime
			carCtx.Var.FullStintLapCount = GetFullStintLapCount(carCtx, globalCtx);
			// Reads FullStintLapCount written on the line above.
			carCtx.Var.FullStintTime = GetFullStintTime(carCtx, globalCtx);

			// Current stint: car.CurrentStintLapDoneCount, car.CurrentStintTimeElapsed, car.CurrentStintLostedTime
			carCtx.Var.CurrentStintLapDoneCount = GetCurrentStintLapDoneCount(carCtx, globalCtx);
			carCtx.Var.CurrentStintTimeElapsed = GetCurrentStintTimeElapsed(carCtx, globalCtx);
			carCtx.Var.CurrentStintLostedTime = GetCurrentStintLostedTime(carCtx, globalCtx);

			// car.RemainingTime, car.RemainingLaps
			carCtx.Var.RemainingTime = GetRemainingTime(carCtx, globalCtx);
			// Reads RemainingTime written on the line above.
			carCtx.Var.RemainingLaps = GetRemainingLaps(carCtx, globalCtx);

			// car.MinFinalInRacetime, car.MinFinalOutRacetime
			carCtx.Var.MinFinalOutRacetime = GetMinFinalOutRaceTime(carCtx, globalCtx);
			// Must follow MinFinalOutRacetime, from which it is derived.
			carCtx.Var.MinFinalInRacetime = GetMinFinalInRacetime(carCtx, globalCtx);
		}

		/// <summary>
		/// Prefers the car's average lap time and falls back to the reference lap time when the
		/// average is 0 or less.
		/// </summary>
		private static double GetLaptime(ContextCar carCtx)
		{
			double carLapTimeRef = carCtx.Param.LapTimeRef;
			double avgLapTime = carCtx.CarObj.GetAverageLaptime();

			return (avgLapTime > 0) ? avgLapTime : carLapTimeRef;
		}

		/// <summary>
		/// Counts laps in the current stint including the out lap, e.g. out lap 12 and last lap 15
		/// give 4. It is 0 before any lap or when the last finished lap is the pit-in lap, and
		/// counts from the race start when no pit-out has happened.
		/// </summary>
		private static int GetCurrentStintLapDoneCount(ContextCar carCtx, ContextGlobal globalCtx)
		{
			int currentStintLapDone;
			if (carCtx.Var.LastLapNumber == 0 && carCtx.Var.LastOutLapNumber == 0)
			{
				currentStintLapDone = 0;
			}
			else if (carCtx.Var.LastLapNumber > 0 && carCtx.Var.LastLapNumber == carCtx.Var.LastInLapNumber)
			{
				currentStintLapDone = 0;
			}
			else if (carCtx.Var.LastLapNumber > 0 && carCtx.Var.LastOutLapNumber == 0)
			{
				currentStintLapDone = carCtx.Var.LastLapNumber;
			}
			else
			{
				currentStintLapDone = carCtx.Var.LastLapNumber - carCtx.Var.LastOutLapNumber + 1;
			}

			return currentStintLapDone;
		}

		private static double GetCurrentStintTimeElapsed(ContextCar carCtx, ContextGlobal globalCtx)
		{
			double currentStintTimeElapsed = 0;

			if (carCtx.Var.LastLapNumber > 0 && carCtx.Var.LastLapNumber == carCtx.Var.LastInLapNumber)
			{
				currentStintTimeElapsed = 0;
			}
			else
			{
				// With no pit-out yet LastOutRacetime is 0, so all race time up to the last lap
				// counts as the stint.
				currentStintTimeElapsed = carCtx.Var.LastLapRacetime - carCtx.Var.LastOutRacetime;
			}

			return currentStintTimeElapsed;
		}

		/// <summary>
		/// Lost time is how far the global current racetime is past one lap after the car's last
		/// lap, clamped at 0; e.g. global 3600, last lap at 3450 and lap time 100 give 50.
		/// </summary>
		private static double GetCurrentStintLostedTime(ContextCar carCtx, ContextGlobal globalCtx)
		{
			double carEstimatedCurrentRacetime = carCtx.Var.LastLapRacetime + carCtx.Var.LapTime;
			return Math.Max(0, (globalCtx.Var.CurrentRacetime - carEstimatedCurrentRacetime));
		}

		private static double GetTrackInTime(ContextCar carCtx, ContextGlobal globalCtx)
		{
			// E.g. RatioIn 0.9, lap time 100 and pit lane in time 20 give 70.
			return (globalCtx.Param.RatioIn * carCtx.Var.LapTime) - globalCtx.Param.PitLaneInTime;
		}

		private static double GetTrackOutTime(ContextCar carCtx, ContextGlobal globalCtx)
		{
			return (globalCtx.Param.RatioOut * carCtx.Var.LapTime) - globalCtx.Param.PitLaneOutTime;
		}

		/// <summary>
		/// isLast selects LastPitstopTime instead of PitstopTime. With PIT_OUT the in-lap and
		/// out-lap get the same value covering the whole pit lane and the stop; with PIT_IN the
		/// stop is charged to the in-lap, otherwise to the out-lap.
		/// </summary>
		private static double GetInLaptime(ContextCar carCtx, ContextGlobal globalCtx, bool isLast = false)
		{
			double carPitstopTime = isLast ? carCtx.Param.LastPitstopTime : carCtx.Param.PitstopTime;

			double laptime;
			if (carCtx.Param.PitPosition == ISePitPositionEnum.PIT_OUT)
			{
				laptime = carCtx.Var.TrackInTime + globalCtx.Param.PitlaneTime + carCtx.Var.TrackOutTime + carPitstopTime;
			}
			else if (carCtx.Param.PitPosition == ISePitPositionEnum.PIT_IN)
			{
				laptime = carCtx.Var.TrackInTime + globalCtx.Param.PitLaneInTime + carPitstopTime;
			}
			else
			{
				laptime = carCtx.Var.TrackInTime + globalCtx.Param.PitLaneInTime;
			}

			return laptime;
		}

		private static double GetOutLaptime(ContextCar carCtx, ContextGlobal globalCtx, bool isLast = false)
		{
			double carPitstopTime = isLast ? carCtx.Param.LastPitstopTime : carCtx.Param.PitstopTime;

			double laptime;
			if (carCtx.Param.PitPosition == ISePitPositionEnum.PIT_OUT)
			{
				laptime = carCtx.Var.TrackInTime + globalCtx.Param.PitlaneTime + carCtx.Var.TrackOutTime + carPitstopTime;
			}
			else if (carCtx.Param.PitPosition == ISePitPositionEnum.PIT_IN)
			{
				// For PIT_IN the stop is already counted in the in-lap.
				laptime = (globalCtx.Param.PitLaneOutTime + carCtx.Var.TrackOutTime);
			}
			else
			{
				laptime = (carPitstopTime + globalCtx.Param.PitLaneOutTime + carCtx.Var.TrackOutTime);
			}

			return laptime;
		}

		/// <summary>
		/// Laps that fit in the stint duration after the track in and out parts, capped at
		/// StintLapCount; e.g. duration 3600, track in 70, out 60 and lap time 100 give floor(34.7)
		/// = 34, plus 1 for PIT_OUT (35) or plus 2 otherwise (36).
		/// </summary>
		private static int GetFullStintLapCount(ContextCar carCtx, ContextGlobal globalCtx)
		{
			int fullStintLapCount;
			if (carCtx.Param.PitPosition == ISePitPositionEnum.PIT_OUT)
			{
				double time = (carCtx.Param.StintDuration - carCtx.Var.TrackInTime - carCtx.Var.TrackOutTime);
				double laptime = (carCtx.Var.LapTime);
				fullStintLapCount = (int)Math.Min(Math.Floor((time / laptime)) + 1, carCtx.Param.StintLapCount);
			}
			else
			{
				// Here the duration is truncated to a whole number before subtracting.
				double time = ((int)carCtx.Param.StintDuration - carCtx.Var.TrackInTime - carCtx.Var.TrackOutTime);
				double laptime = (carCtx.Var.LapTime);
				fullStintLapCount = (int)Math.Min(Math.Floor((time / laptime)) + 2, carCtx.Param.StintLapCount);
			}

			return fullStintLapCount;
		}

		/// <summary>
		/// Turns the lap count back into time: 36 laps with the figures above give 34*100+60+70 =
		/// 3530 outside PIT_OUT.
		/// </summary>
		private static double GetFullStintTime(ContextCar carCtx, ContextGlobal globalCtx)
		{
			double fullStintTime;
			if (carCtx.Param.PitPosition == ISePitPositionEnum.PIT_OUT)
			{
				fullStintTime = ((carCtx.Var.FullStintLapCount - 1) * carCtx.Var.LapTime) + carCtx.Var.TrackOutTime + carCtx.Var.TrackInTime;
			}
			else
			{
				fullStintTime = ((carCtx.Var.FullStintLapCount - 2) * carCtx.Var.LapTime) + carCtx.Var.TrackOutTime + carCtx.Var.TrackInTime;
			}

			return fullStintTime;
		}

		private static double GetRemainingTime(ContextCar carCtx, ContextGlobal globalCtx)
		{
			// Uses the global RaceDuration, which is extended to the winner's end racetime when
			// that is later; the result goes negative once the car is past it.
			return globalCtx.RaceDuration - carCtx.Var.LastLapRacetime;
		}

		private static int GetRemainingLaps(ContextCar carCtx, ContextGlobal globalCtx)
		{
			int remainingLaps = 0;

			// Includes the lap in progress: 950 remaining at 100 per lap gives 9 + 1 = 10.
			int lapsByTime = (int)Math.Floor(carCtx.Var.RemainingTime / carCtx.Var.LapTime) + 1;
			// Counted from the last finished lap.
			int lapsByDistance = globalCtx.Param.RaceLapCount - carCtx.Var.LastLapNumber;

			switch (globalCtx.Param.RaceType)
			{
				case ISeDurationTypeEnum.Duration:
					remainingLaps = lapsByTime;
					break;
				case ISeDurationTypeEnum.Distance:
					remainingLaps = lapsByDistance;
					break;
				case ISeDurationTypeEnum.Both:
				default:
					// Both, and any other type, take the smaller of the two limits.
					remainingLaps = Math.Min(lapsByTime, lapsByDistance);
					break;
			}

			return remainingLaps;
		}

		private static double GetMinFinalInRacetime(ContextCar carCtx, ContextGlobal globalCtx)
		{
			// Steps back from the final pit-out by the last stop time and the full pit lane time.
			return carCtx.Var.MinFinalOutRacetime - carCtx.Param.LastPitstopTime - globalCtx.Param.PitlaneTime;
		}

		/// <summary>
		/// In end-race mode the final stint is the shorter of the stint duration and
		/// StintLapCount-1 laps plus the track-out part, subtracted from the planned
		/// Param.RaceDuration. E.g. race 21600, stint 3600 and 40 laps at 100 with track out 60
		/// give min(3600, 3960), so 18000. Otherwise a full stint is subtracted from the global
		/// RaceDuration.
		/// </summary>
		private static double GetMinFinalOutRaceTime(ContextCar carCtx, ContextGlobal globalCtx)
		{
			double minRacetime = 0;
			if (carCtx.Param.EndRaceMode)
			{
				double min = Math.Min(carCtx.Param.StintDuration, ((carCtx.Param.StintLapCount - 1) * carCtx.Var.LapTime) + carCtx.Var.TrackOutTime);
				minRacetime = globalCtx.Param.RaceDuration - min;
			}
			else
			{
				minRacetime = globalCtx.RaceDuration - carCtx.Var.FullStintTime;
			}

			return minRacetime;
		}

		#endregion
	}
}
