/*
 * Keeps running bests and pit-lane gaps for one car across laps. Each CalculateIteration call
 * takes one lap from the context, records the lap's IN and OUT passages, updates the best inter,
 * extra-section and loop time for each TimeType, and measures the gaps between those timing points
 * and the pit passages. FinalizeCalculation then copies this state into the context's result and
 * derives an ideal lap from the best inters. The state lives in fields, so laps must be fed in
 * race order before finalizing, and the gaps for laps without timing points use the race time of
 * the lap seen on the previous call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Atom.Core;
using LorroRix.ObjectData;
using LorroRix.Client.ModelMetier;
using LorroRix.Client.ModelMetier.CalculationEngine;
using LorroRix.Client.ModelMetier.CalculationEngine.CalculationBlocs;
using LorroRix.StaticData;

internal sealed class InterTimeCalculation : CalculationBlocBase
{
    #region Attributs de classe
    /// <summary>
    /// Ids of the latest inter, loop and extra-section entries, taken only from the lap still being
    /// run; they stay 0 until such a lap carries entries.
    /// </summary>
    private long lastintertimeId = 0;
    private long lastloopId = 0;
    private long lastxtrasectionId = 0;
    /// <summary>
    /// Best entry per TimeType, so each sector, extra section or loop keeps its own fastest
    /// IntermediaryTime; on a tie the entry seen first is kept.
    /// </summary>
    private Dictionary<TimeType, InterTime> bestIntertimes = new Dictionary<TimeType, InterTime>();
    private Dictionary<TimeType, InterTime> bestXtrasectiontimes = new Dictionary<TimeType, InterTime>();
    private Dictionary<TimeType, InterTime> bestLoopstimes = new Dictionary<TimeType, InterTime>();
    /// <summary>
    /// Gaps keyed by the lap number of the pit passage: last timing point before an IN and first
    /// timing point after an OUT, held separately for inters and loops.
    /// </summary>
    private Dictionary<Int32, double> lastInterTimeToInTime = new Dictionary<Int32, double>();
    private Dictionary<Int32, double> lastLoopTimeToInTime = new Dictionary<Int32, double>();
    private Dictionary<Int32, double> lastOutToInterTime = new Dictionary<Int32, double>();
    private Dictionary<Int32, double> lastOutToLoopTime = new Dictionary<Int32, double>();
    /// <summary>
    /// Most recent IN and OUT seen across all laps, unlike lapPitIn and lapPitOut, which hold only
    /// the current lap's passages.
    /// </summary>
    private InOutTime lastIn = null;
    private InOutTime lastOut = null;
    private long currentDriverId;
    /// <summary>
    /// RaceTime of the lap handled by the previous call, used as the timing point when a lap has no
    /// inters or loops.
    /// </summary>
    private double laptimeRaceTime = 0;
    #endregion

    public InterTimeCalculation(LorroRixClientModel pModel) : base(pModel)
    {
    }

    public override void CalculateIteration(CalculationContext context)
    {
        try
        {
            if (context == null)
                return;
            // A call without CurrentLap leaves all state untouched, including laptimeRaceTime.
            if (context.CurrentLap != null)
            {
                List<InOutTime> inOut;
                InOutTime lapPitIn=null;
                InOutTime lapPitOut = null;

                if (context.InOutsByLap.TryGetValue(context.CurrentLap.LapNumber, out inOut) &&
                inOut != null)
                {
                    // When a lap holds several passages of one kind, the last one in list order is
                    // kept.
                    foreach (InOutTime inOutTime in inOut)
                    {
                        if (inOutTime.TimeType == TimeType.IN)
                        {
                            this.lastIn = inOutTime;
                            lapPitIn = inOutTime;
                        }
                        if (inOutTime.TimeType == TimeType.OUT)
                        {
                            this.lastOut = inOutTime;
                            lapPitOut = inOutTime;
                        }
                    }
                }

                #region [Gestion des InterTimes]
                //Best inter : gestion d'une liste d'inter pour chacun des inters
                if (!context.CurrentLap.InterTimes.IsNullOrEmpty())
                {                        
                    foreach (InterTime interTime in context.CurrentLap.InterTimes)
                    {
                        if (interTime != null)
                        {
                            // Finished laps update bests and gaps but never these markers; only
                            // the running lap moves the last id and the driver.
                            if (context.CurrentLap.IsCurrentRunningLap)
                            {
                                lastintertimeId = interTime.Id;
                                this.currentDriverId = context.CurrentLap.DrvId.GetValueOrDefault();
                            }

                            InterTime bestInterTime;
                            // On a first sighting TryGetValue leaves bestInterTime null, so the
                            // entry is added and the comparison below is skipped; after that only
                            // a strictly smaller IntermediaryTime replaces the stored best.
                            if (!bestIntertimes.TryGetValue(interTime.TimeType, out bestInterTime))
                                bestIntertimes.Add(interTime.TimeType, interTime);
                            if (bestInterTime != null && interTime.IntermediaryTime < bestInterTime.IntermediaryTime)
                                bestIntertimes[interTime.TimeType] = interTime;

                            // Requires the IN to be past lap 1. Every inter earlier than the IN
                            // overwrites the gap, so the last qualifying inter in list order wins:
                            // with an IN at 120000 and inters at 60000 then 115000, the stored gap
                            // is 5000.
                            if (lapPitIn != null && lapPitIn.LapNumber > 1 && interTime.RaceTime < lapPitIn.RaceTime)
                                lastInterTimeToInTime[lapPitIn.LapNumber] = lapPitIn.RaceTime - interTime.RaceTime;

                                // This check is not nested in the IN check above. ContainsKey
                                // keeps only the first inter after the OUT: with an OUT at 10000
                                // and inters at 25000 then 40000, the stored gap is 15000.
                                if (lapPitOut != null && lapPitOut.LapNumber > 0 && !lastOutToInterTime.ContainsKey(lapPitOut.LapNumber) && interTime.RaceTime > lapPitOut.RaceTime)
                                    lastOutToInterTime.Add(lapPitOut.LapNumber, interTime.RaceTime - lapPitOut.RaceTime);
                        }
                    }
                }
                else
                {
                    // Without inters, the previous lap's RaceTime is used as the last timing point
                    // before the IN; it is 0 if no earlier lap was fed.
                    if (lapPitIn != null && lapPitIn.LapNumber > 1 && laptimeRaceTime < lapPitIn.RaceTime)
                        lastInterTimeToInTime[lapPitIn.LapNumber] = lapPitIn.RaceTime - laptimeRaceTime;
                    // Here the lap line itself counts as the first timing point after the OUT, and
                    // it overwrites any earlier value instead of keeping the first one; a Laptime
                    // of 0 skips the update.
                    if (lapPitOut != null && lapPitOut.LapNumber > 0 && context.CurrentLap.Laptime > 0 && context.CurrentLap.RaceTime > lapPitOut.RaceTime)
                        lastOutToInterTime[lapPitOut.LapNumber] = context.CurrentLap.RaceTime - lapPitOut.RaceTime;
                }
                #endregion

                #region [Gestion des Sections Spéciales]
                // Extra sections only feed the bests and the last id; they take no part in the pit
                // gaps.
                if (!context.CurrentLap.XtraSectionTimes.IsNullOrEmpty())
                {
                    foreach (InterTime intertime in context.CurrentLap.XtraSectionTimes)
                    {
                        if (intertime != null)
                        {
                            if (context.CurrentLap.IsCurrentRunningLap)
                            {
                                lastxtrasectionId = intertime.Id;
                            }

                            InterTime bestXtraSectionTime;
                            if (!bestXtrasectiontimes.TryGetValue(intertime.TimeType, out bestXtraSectionTime))
                            {
                                bestXtrasectiontimes.Add(intertime.TimeType, intertime);
                            }
                            if (bestXtraSectionTime != null && intertime.IntermediaryTime < bestXtraSectionTime.IntermediaryTime)
                            {
                                bestXtrasectiontimes[intertime.TimeType] = intertime;
                            }

                        }
                    }
                }

                #endregion

                #region [Gestion des LOOP]
                // Loops follow the same rules as inters but write to the loop maps.
                if (!context.CurrentLap.LoopTimes.IsNullOrEmpty())
                {
                    foreach (InterTime loopTime in context.CurrentLap.LoopTimes)
                    {
                        if (loopTime != null)
                        {
                            if (context.CurrentLap.IsCurrentRunningLap)
                            {
                                lastloopId = loopTime.Id;
                            }

                            InterTime bestLoopTime;
                            if (!bestLoopstimes.TryGetValue(loopTime.TimeType, out bestLoopTime))
                                bestLoopstimes.Add(loopTime.TimeType, loopTime);
                            if (bestLoopTime != null && loopTime.IntermediaryTime < bestLoopTime.IntermediaryTime)
                                bestLoopstimes[loopTime.TimeType] = loopTime;

                            if (lapPitIn != null && lapPitIn.LapNumber > 1 && loopTime.RaceTime < lapPitIn.RaceTime)
                                lastLoopTimeToInTime[lapPitIn.LapNumber] = lapPitIn.RaceTime - loopTime.RaceTime;

                            if (lapPitOut != null && lapPitOut.LapNumber > 0 && !lastOutToLoopTime.ContainsKey(lapPitOut.LapNumber) && loopTime.RaceTime>lapPitOut.RaceTime)
                                lastOutToLoopTime.Add(lapPitOut.LapNumber, loopTime.RaceTime - lapPitOut.RaceTime);
                        }
                    }
                }
                else
                {
                    if (lapPitIn != null && lapPitIn.LapNumber > 1 && laptimeRaceTime < lapPitIn.RaceTime)
                        lastLoopTimeToInTime[lapPitIn.LapNumber] = lapPitIn.RaceTime - laptimeRaceTime;

                    if (lapPitOut != null && lapPitOut.LapNumber > 0 && context.CurrentLap.Laptime > 0 && context.CurrentLap.RaceTime > lapPitOut.RaceTime)
                        lastOutToLoopTime[lapPitOut.LapNumber] = context.CurrentLap.RaceTime - lapPitOut.RaceTime;
                }
                #endregion
                // Set last, so the fallback branches above compare against the previous lap and
                // not this one.
                laptimeRaceTime = context.CurrentLap.RaceTime;

            }
        }
        catch (Exception e)
        {
            // Only the message is logged and the error is swallowed, so a failure partway through
            // a lap leaves the fields partly updated for later calls.
            this.Model.Logger.Error(this.GetType().Name + ".CalculateIteration =>" + e.Message);
        }

    }

    public override void FinalizeCalculation(CalculationContext context)
    {
        try
        {
            if (context == null)
                return;
            // Creates the result when no earlier bloc has done so, and tags it with the car id.
            if (context.Result == null)
            {
                context.Result = new LorroRix.Client.ObjectData.Calculation.CalculationResult();
                context.Result.CarId = context.CarId;
            }

            // BestSectors receives the dictionary instance itself rather than a copy, whereas the
            // pit-gap maps below are copied.
            context.Result.InterTimeResult = new LorroRix.Client.ObjectData.Calculation.InterTimeResult()
            {
                LastIntertimeId = this.lastintertimeId,
                BestSectors = this.bestIntertimes

            };

            context.Result.LoopTimeResult = new LorroRix.Client.ObjectData.Calculation.LoopTimeResult()
            {
                LastLoopTimeId = this.lastloopId,
                BestLoops = this.bestLoopstimes
            };

            // The extra-section result reuses InterTimeResult, built through its bool constructor.
            context.Result.XtraSectionTimeResult = new LorroRix.Client.ObjectData.Calculation.InterTimeResult(true)
            {
                LastIntertimeId = this.lastxtrasectionId,
                BestSectors = this.bestXtrasectiontimes
            };

            context.Result.InOutResult = new LorroRix.Client.ObjectData.Calculation.InOutResult()
            {
                LastIn = this.lastIn,
                LastOut = this.lastOut,
                LastInterToInTimeByLap = new Dictionary<Int32,double>(this.lastInterTimeToInTime),
                LastLoopToInTimeByLap = new Dictionary<Int32,double>(this.lastLoopTimeToInTime),
                OutToFirstInterTimeByLap = new Dictionary<Int32, double>(this.lastOutToInterTime),
                OutToFirstLoopTimeByLap = new Dictionary<Int32, double>(this.lastOutToLoopTime)
            };

            //Ideal Lap time en fonction des Inter les plus rapide
            if (context.Result.LaptimeResult == null)
            {
                // LapStatisticsCalculation.FinalizeCalculation assigns a new LaptimeResult, so the
                // driver id and ideal lap set here remain only if this bloc finalizes after it.
                context.Result.LaptimeResult = new LorroRix.Client.ObjectData.Calculation.LaptimeResult();
            }

            // Stays 0 until a running lap with at least one non-null inter has been seen.
            if (this.currentDriverId > 0)
            {
                context.Result.LaptimeResult.CurrentDriverId = this.currentDriverId;
            }
            
            // The ideal lap is only set once a best lap exists, and is the sum of each best
            // sector's IntermediaryTime.
            if (context.Result.LaptimeResult.BestLaptime > 0)
            {
                // For example, best sectors of 30000, 32000 and 28000 give 90000; with no inters
                // at all the sum is 0.
                context.Result.LaptimeResult.IdealLaptime = this.bestIntertimes?.Sum(e => e.Value.IntermediaryTime) ?? 0;
            }
        }
        catch (Exception e)
        {
            this.Model.Logger.Error(this.GetType().Name + ".FinalizeCalculation =>" + e.Message);
        }
    }
}
