/*
 * Splits a car's extrapolated laps into stints, cutting at the pit-in and pit-out race times each
 * lap carries, and turns them into stint and per-driver results. CalculateIteration is called lap
 * by lap. On the first lap of a pass it may link up with the last completed stint in
 * context.Result, then opens an accumulator as _currentStint and registers it in
 * _stintResultsWorkingList by stint number. A lap with pit events closes the accumulator at each
 * event and opens the next one; a lap without them adds its laptime to the current accumulator.
 * FinalizeCalculation converts the accumulators into StintResult entries, merges per-driver stint
 * times with any existing driver results, and clears both fields in all cases.
 */
using Atom.Core;
using LorroRix.Client.ModelMetier;
using LorroRix.Client.ModelMetier.CalculationEngine;
using LorroRix.Client.ModelMetier.CalculationEngine.CalculationBlocs;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.ObjectData.Calculation;
using LorroRix.StaticData;
using LorroRix.StrategyEngine.Core;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

internal sealed class StintCalculation : CalculationBlocBase
{
    /// <summary>
    /// Every accumulator of the pass, keyed by stint number; Keys.Last() is the highest number, and
    /// new stints take that number plus one.
    /// </summary>
    private SortedList<int, StintAccumulator> _stintResultsWorkingList = null;
    /// <summary>
    /// The accumulator the laps go into; it stays null until a lap gets past the early checks,
    /// which then creates it.
    /// </summary>
    private StintAccumulator _currentStint = null;

    public StintCalculation(LorroRixClientModel model) : base(model)
    {
        _stintResultsWorkingList = new SortedList<int, StintAccumulator>();
    }

    public override void CalculateIteration(CalculationContext context)
    {
        try
        {
            // The as-cast gives null for a lap of any other type, so only extrapolated laps are
            // processed.
            LapExtrapolated? lap = context?.CurrentLap as LapExtrapolated;
            if (lap == null)
            {
                return;
            }

            var completedList = context.Result?.StintResults;

            int currentStintNumber = 0;

            // This runs only while no accumulator exists and no running stint was given. It
            // decides whether the new laps continue the last completed stint.
            if (_currentStint == null && context.CurrentRunningStint == null && !completedList.IsNullOrEmpty())
            {
                var lastCompletedStint = completedList.LastOrDefault();
                // A fresh stint is numbered after this one at the numbering step below; e.g. a
                // last completed stint 3 gives stint 4.
                currentStintNumber = lastCompletedStint?.StintNumber ?? 0;
                var lastLap = lastCompletedStint?.Laptimes?.LastOrDefault();

                if (lastLap != null)
                {
                    var lastCompletedLaptime = context.Result?.LapsCompleted?.LastOrDefault();
                    // The lap is the last completed lap, it is already in that stint and it has a
                    // positive laptime, so it was counted already. Returning here leaves
                    // _currentStint null, so the next lap repeats this check.
                    if (lastCompletedLaptime?.LapNumber == lastLap.LapNumber && lap.LapNumber == lastCompletedLaptime.LapNumber && lastCompletedLaptime.Laptime > 0)
                    {
                        return;
                    }

                    // A stint whose last lap went into the pit ended there and cannot be
                    // continued.
                    if (lastLap.LapType != LapType.In && lastLap.LapType != LapType.Out_In)
                    {
                        // A pit time counts as present only when it is positive.
                        bool isLapInAvailable = lap.PitInfos?.PitInRacetime is double pitInTime && pitInTime > 0;
                        bool isLapOutAvailable = lap.PitInfos?.PitOutRacetime is double pitOutTime && pitOutTime > 0;

                        if (!isLapOutAvailable)
                        {
                            // The lap continues the completed stint when it comes after the
                            // stint's last lap, or is that same lap without a pit-in; e.g. last
                            // stint lap 12 and current lap 13 with no pit-out make the completed
                            // stint the running one.
                            if (lastLap.LapNumber < lap.LapNumber || (lastLap.LapNumber == lap.LapNumber && !isLapInAvailable))
                            {
                                context.CurrentRunningStint = lastCompletedStint;
                            }
                        }

                        //entered a stint so he is not running anymore
                        if (context.CurrentRunningStint == null && lastCompletedStint != null && isLapOutAvailable)
                        {
                            lastCompletedStint.IsCurrentStint = false;
                        }
                    }
                }
            }
            
            var sessionType = context.Session.SessionType;

            Int64 drivingEndUnixTimestamp = context.RaceStart != null ? context.RaceStart.PassingTime : AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(DateTime.UtcNow);

            if (_currentStint == null)
            {
                _currentStint = new StintAccumulator();
                _currentStint.SetIsCurrentStint(true);
                _currentStint.SetIsExtrapolated(true);

                if (context.CurrentRunningStint == null)
                {
                    // With no running stint, the stint starts where this lap began; e.g. race time
                    // 600 and laptime 90 give a start at 510.
                    _currentStint.SetStintStartTime(context.CurrentLap.RaceTime - context.CurrentLap.Laptime);
                    _currentStint.SetStintStartPassingTime((Int64)(context.CurrentLap.PassingTime - context.CurrentLap.Laptime));
                    // The number is the highest in the working list plus one, or else the last
                    // completed number plus one, which is 1 when nothing precedes it.
                    _currentStint.SetStintNumber((_stintResultsWorkingList.Count > 0 ? _stintResultsWorkingList.Keys.Last() : currentStintNumber) + 1);
                }
                else
                {
                    // With a running stint, the accumulator starts at that stint's end, its start
                    // plus its duration, in both race time and passing time.
                    _currentStint.SetStintStartTime(context.CurrentRunningStint.StintStartTime + context.CurrentRunningStint.StintDuration);
                    _currentStint.SetStintStartPassingTime(context.CurrentRunningStint.StintStartPassingtime + (Int64)context.CurrentRunningStint.StintDuration);

                    // A running stint still marked current is continued under its own number;
                    // otherwise the accumulator is the stint after it.
                    if(context.CurrentRunningStint.IsCurrentStint == true)
                    {
                        _currentStint.SetStintNumber(context.CurrentRunningStint.StintNumber);
                    }
                    else
                    {
                        _currentStint.SetStintNumber(context.CurrentRunningStint.StintNumber + 1);
                    }
                    
                }

                _currentStint.SetDrvId(context.CurrentLap.DrvId);

                // With no driver on the lap, the car's first listed driver is used; if there is
                // none, DrvId stays null, and the stint later gets a driver stint count of 0.
                if (_currentStint.GetDrvId() == null)
                {
                    var driver = Model.SrvCarDriver.GetAllDrivers(context.CarId)?.FirstOrDefault();

                    if (driver != null)
                    {
                        _currentStint.SetDrvId(driver.Id);
                    }
                }

                _stintResultsWorkingList.Add(_currentStint.GetStintNumber(), _currentStint);
            }


            // The nullable is double patterns are true whenever a value is set, so zero or
            // negative pit times also take this path.
            if (lap.PitInfos?.PitInRacetime is double || lap.PitInfos?.PitOutRacetime is double)
            {
                // -1 means "no event on this lap"; the lap type is derived from these two values
                // after the events are handled.
                double lapPitInTime = -1;
                double lapPitOutTime = -1;
                LapType lapType = LapType.Normal;

                // The stint that follows a pit event is a new accumulator with the ended stint's
                // driver, and it takes over the running-stint mark.
                Func<StintAccumulator, StintAccumulator> startNextStint = (ended) =>
                {
                    var next = new StintAccumulator();
                    next.SetIsExtrapolated(true);
                    next.SetDrvId(ended.GetDrvId());
                    // The new stint takes over the current-stint mark, and the ended stint gives
                    // it up.
                    next.SetIsCurrentStint(ended.IsCurrentStint());
                    ended.SetIsCurrentStint(false);
                    return next;
                };

                Action checkPitIn = () =>
                {
                    if (lap.PitInfos.PitInRacetime is double pitin)
                    {
                        lapPitInTime = pitin;

                        // A stint started by an earlier pit event on this lap is not registered
                        // yet, so it is registered here under its number.
                        if (!_stintResultsWorkingList.ContainsKey(_currentStint.GetStintNumber()))
                        {
                            _stintResultsWorkingList.Add(_currentStint.GetStintNumber(), _currentStint);
                        }

                        StintAccumulator stintResult = _stintResultsWorkingList[_currentStint.GetStintNumber()];
                        // The stint ends at the pit-in, so the time from its end so far to the
                        // pit-in is added.
                        stintResult.AddDuration(lap.PitInfos.PitInRacetime - stintResult.GetExtrapolatedEndtime());

                        // The next stint is a new accumulator, not the current stint, so the
                        // stint that ends here keeps its own number, start and laps; the new one
                        // is the running stint from now on.
                        _currentStint = startNextStint(stintResult);
                        // The new stint starts at the pit-in race time, but its passing time is
                        // set to the start of this lap.
                        _currentStint.SetStintStartTime(lap.PitInfos.PitInRacetime);
                        _currentStint.SetStintStartPassingTime((Int64)(lap.PassingTime - lap.Laptime));
                        // The next number follows the highest registered one; e.g. keys 3 and 4
                        // give 5. The new stint is registered only by a later pit event or by the
                        // check after the events.
                        _currentStint.SetStintNumber(_stintResultsWorkingList.Keys.Last() + 1);
                    }
                };

                Action checkPitOut = () =>
                {
                    // Unlike the pit-in, only a positive pit-out time is handled.
                    if (lap.PitInfos.PitOutRacetime is double pitOutTime && pitOutTime > 0)
                    {
                        lapPitOutTime = pitOutTime;

                        if (!_stintResultsWorkingList.ContainsKey(_currentStint.GetStintNumber()))
                        {
                            _stintResultsWorkingList.Add(_currentStint.GetStintNumber(), _currentStint);
                        }

                        StintAccumulator stintResult = _stintResultsWorkingList[_currentStint.GetStintNumber()];
                        // This adds the span from the stint's start to the pit-out. After a pit-in
                        // on the same lap, this is the time spent in the pit; e.g. a stint started
                        // at a pit-in at 1000 with the pit-out at 1030 gets 30.
                        stintResult.AddDuration(lap.PitInfos.PitOutRacetime - _currentStint.GetStintStartTime());

                        // As at the pit-in, the next stint is a new accumulator.
                        _currentStint = startNextStint(stintResult);
                        _currentStint.SetStintNumber(_stintResultsWorkingList.Keys.Last() + 1);
                        _currentStint.SetStintStartTime(lap.PitInfos.PitOutRacetime);
                        // The passing time moves on from the ended stint's start by the time to the
                        // pit-out.
                        _currentStint.SetStintStartPassingTime((Int64)(stintResult.GetStintStartPassingtime() + (lap.PitInfos.PitOutRacetime - stintResult.GetStintStartTime())));
                    }
                };

                // Prüfe Reihenfolge der Pit Ereignisse    
                if (lap.PitInfos.PitInRacetime != null && lap.PitInfos.PitOutRacetime != null)
                {
                    // Pit-in before pit-out means the car came in and left on this lap, so the
                    // time in the pit becomes its own stint between them. Otherwise the car left
                    // first and came back in, and equal times also take this path.
                    if (lap.PitInfos.PitInRacetime < lap.PitInfos.PitOutRacetime)
                    {
                        checkPitIn();
                        checkPitOut();
                    }
                    else
                    {
                        checkPitOut();
                        checkPitIn();
                    }
                }
                else if (lap.PitInfos.PitInRacetime != null && lap.PitInfos.PitOutRacetime == null)
                {
                    checkPitIn();
                }
                else
                {
                    // Both times null cannot reach here, because of the check that guards this
                    // block.
                    if (lap.PitInfos.PitInRacetime == null && lap.PitInfos.PitOutRacetime != null)
                    {
                        checkPitOut();
                    }
                }

                // The stint started by the last pit event of this lap is registered under its
                // number.
                if (!_stintResultsWorkingList.ContainsKey(_currentStint.GetStintNumber()))
                {
                    _stintResultsWorkingList.Add(_currentStint.GetStintNumber(), _currentStint);
                }

                // E.g. pit-in 1000 and pit-out 1030 give In_Out; a pit-out before the pit-in gives
                // Out_In.
                if (lapPitInTime >= 0 && lapPitOutTime >= 0)
                {
                    lapType = lapPitInTime < lapPitOutTime ? LapType.In_Out : LapType.Out_In;
                }
                else if (lapPitInTime >= 0 && lapPitOutTime < 0)
                {
                    lapType = LapType.In;
                }
                else if (lapPitInTime < 0 && lapPitOutTime >= 0)
                {
                    lapType = LapType.Out;
                }

                // The lap is recorded in the stint opened by its last pit event, not in the one it
                // ended. Its laptime never adds to a duration, because pit laps add time only
                // through the pit events.
                if (!_currentStint.GetLaptimes().Any(l => l.LapNumber == context.CurrentLap.LapNumber))
                {
                    _currentStint.GetLaptimes().Add(new LapInfo(context.CurrentLap.LapNumber, lapType, context.CurrentLap.LapNumber));

                    // A laptime enters the list used for the metrics only if the lap is used,
                    // positive and not above the reference plus the moving-average delta; e.g.
                    // reference 90 and delta 5 allow at most 95.
                    if (context.CurrentLap.IsUsed && context.CurrentLap.Laptime > 0 && context.CurrentLap.Laptime <= (context.ReferenceLaptime + context.MovingAverageLaptimeDelta))
                    {
                        _currentStint.GetLaptimesList().Add(context.CurrentLap.Laptime);
                    }
                }
            }
            else
            {
                // The filter applied to pit laps applies here as well.
                if(context.CurrentLap.IsUsed && context.CurrentLap.Laptime > 0 && context.CurrentLap.Laptime <= (context.ReferenceLaptime + context.MovingAverageLaptimeDelta))
                {
                    _currentStint.GetLaptimesList().Add(context.CurrentLap.Laptime);
                }

                if (!_currentStint.GetLaptimes().Any(l => l.LapNumber == context.CurrentLap.LapNumber))
                {
                    _currentStint.GetLaptimes().Add(new LapInfo((Int64)context.CurrentLap.LapNumber, LapType.Normal, context.CurrentLap.LapNumber));
                }

                StintAccumulator currentEntry = _currentStint;
                // The duration grows by the full laptime, whether or not the lap passed the filter
                // above.
                currentEntry.SetDuration(currentEntry.GetDuration() + context.CurrentLap.Laptime);
            }
        }
        catch (Exception ex)
        {
            this.Model.Logger.Error(GetType().Name + Messages.ExceptionError + ex.Message);
        }
    }

    public override void FinalizeCalculation(CalculationContext context)
    {
        try
        {
            // After an earlier finalization the working list is null, so this returns without
            // touching the result.
            if (context == null || _stintResultsWorkingList == null)
            {
                return;
            }

            if(context.Result == null)
            {
                context.Result = new CalculationResult();
                context.Result.CarId = context.CarId;
            }

            if(context.Result.StintResults == null)
            {
                context.Result.StintResults = new List<StintResult>();
            }

            if (context.Result.DriverResults == null)
            {
                context.Result.DriverResults = new Dictionary<Int64, DriverResult>();
            }
            
            Dictionary<Int64, Int32> driverStintCounter = new Dictionary<Int64, Int32>();
            Dictionary<Int64, SortedDictionary<int, DrivingTimeRange>> drivertimesnew = new Dictionary<Int64, SortedDictionary<int, DrivingTimeRange>>();
            Dictionary<Int64, Double> drivertimesnewVal = new Dictionary<Int64, Double>();

            foreach (var stintResultsKvp in _stintResultsWorkingList.Values)
            {
                // Only accumulators flagged as extrapolated become results.
                if (stintResultsKvp.IsExtrapolated() == false)
                {
                    continue;
                }
                var metrics = stintResultsKvp.ComputeMetrics();
                var lapCount = stintResultsKvp.GetLaptimes().Count;

                if (stintResultsKvp.GetDrvId() is Int64 driverId)
                {
                    // The working list is ordered by stint number, so the count is the driver's
                    // nth extrapolated stint; e.g. driver stints 4 and 6 get counts 1 and 2.
                    // Completed stints are not counted.
                    if (!driverStintCounter.ContainsKey(driverId))
                    {
                        driverStintCounter[driverId] = 1;
                    }
                    else
                    {
                        driverStintCounter[driverId]++;
                    }

                    if (!drivertimesnew.ContainsKey(driverId))
                    {
                        drivertimesnew[driverId] = new SortedDictionary<int, DrivingTimeRange>();
                        drivertimesnewVal[driverId] = 0;
                    }

                    // Sums the durations of the driver's extrapolated stints; the sum is added to
                    // the recorded in-race time below.
                    drivertimesnewVal[driverId] += stintResultsKvp.GetDuration();

                    DrivingTimeRange value = new DrivingTimeRange();
                    value.IsCurrentStint = stintResultsKvp.IsCurrentStint();
                    value.IsExtrapolated = stintResultsKvp.IsExtrapolated();
                    value.StartTime = stintResultsKvp.GetStintStartTime();
                    value.ExtrapolatedEndTime = stintResultsKvp.GetExtrapolatedEndtime();

                    // Keys are unique stint numbers from the working list, so Add cannot meet a
                    // duplicate here.
                    drivertimesnew[driverId].Add(stintResultsKvp.GetStintNumber(), value);
                }


                // Add result
                context.Result.StintResults.Add(new StintResult
                {
                    DriverId = stintResultsKvp.GetDrvId(),
                    DriverStintCount = stintResultsKvp.GetDrvId() == null ? 0 : driverStintCounter[(Int64)stintResultsKvp.GetDrvId()],
                    AverageLaptime = metrics.Average,
                    ValidLapCount = metrics.ValidCount,
                    IsCurrentStint = stintResultsKvp.IsCurrentStint(),
                    IsExtrapolatedStint = stintResultsKvp.IsExtrapolated(),
                    LapCount = lapCount,
                    StintDuration = stintResultsKvp.GetDuration(),
                    StintNumber = stintResultsKvp.GetStintNumber(),
                    StintStartTime = stintResultsKvp.GetStintStartTime(),
                    StintStartPassingtime = stintResultsKvp.GetStintStartPassingtime(),
                    Laptimes = stintResultsKvp.GetLaptimes()?.ToList() ?? new List<LapInfo>(),
                    DeviationLaptime = metrics.StdDev,
                    MedianLaptime = metrics.Median,
                    MaxLaptime = metrics.Max,
                    MinLaptime = metrics.Min
                });
            }

            // Only drivers with extrapolated stints are rebuilt; other entries in DriverResults
            // are left as they are.
            foreach(var drivertimes in drivertimesnew)
            {
                double driverRaceCarTime = 0;

                // An existing result with driving times supplies the recorded in-race total and
                // its ranges. Those ranges overwrite the extrapolated ones with the same stint
                // number, except a current one, which is merged as below.
                if(context.Result.DriverResults.TryGetValue(drivertimes.Key, out var driverResult))
                {
                    if(driverResult?.DrivingTimes != null)
                    {
                        driverRaceCarTime = driverResult.TotalDrivingTimeInRace;

                        foreach(var driverTimeInStint in driverResult.DrivingTimes)
                        {
                            if(driverTimeInStint.Value.IsCurrentStint == true && drivertimes.Value.ContainsKey(driverTimeInStint.Key))
                            {
                                DrivingTimeRange currentStintInfo = drivertimes.Value[driverTimeInStint.Key];

                                // The merged range keeps the recorded start and end and takes the
                                // extrapolated end; e.g. a recorded stint 4 from 5000 to 6000 with
                                // an extrapolated end of 9000 keeps 5000 and 6000 and gains 9000.
                                drivertimes.Value[driverTimeInStint.Key] = new DrivingTimeRange
                                {
                                    EndTime = driverTimeInStint.Value.EndTime,
                                    IsCurrentStint = true,
                                    IsExtrapolated = true,
                                    ExtrapolatedEndTime = currentStintInfo.ExtrapolatedEndTime,
                                    StartTime = driverTimeInStint.Value.StartTime,
                                };
                            }
                            else
                            {
                                drivertimes.Value[driverTimeInStint.Key] = driverTimeInStint.Value;
                            }
                        }
                    }
                }

                // E.g. 3600 of extrapolated time and 1200 of recorded time give 4800.
                var timeinmilliseconds = drivertimesnewVal[drivertimes.Key] + driverRaceCarTime;
                // A driver without an entry gets the default value of that type.
                context.MaxDrivingTimeInWindowByDriver.TryGetValue(drivertimes.Key, out var maxDrivingTimeInWindow);

                // The driver's entry is replaced as a whole by a new result.
                context.Result.DriverResults[drivertimes.Key] = new DriverResult(drivertimes.Key, driverRaceCarTime, timeinmilliseconds, drivertimes.Value, maxDrivingTimeInWindow);
            }
        }
        catch (Exception ex)
        {
            this.Model.Logger.Error(GetType().Name + Messages.ExceptionError + ex.Message);
        }
        finally
        {
            // Both fields are cleared even after an error, so a later pass starts without this
            // pass's accumulators.
            _currentStint = null;
            _stintResultsWorkingList = null;
        }
    }
}
