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
    private long lastintertimeId = 0;
    private long lastloopId = 0;
    private long lastxtrasectionId = 0;
    private Dictionary<TimeType, InterTime> bestIntertimes = new Dictionary<TimeType, InterTime>();
    private Dictionary<TimeType, InterTime> bestXtrasectiontimes = new Dictionary<TimeType, InterTime>();
    private Dictionary<TimeType, InterTime> bestLoopstimes = new Dictionary<TimeType, InterTime>();
    /// <summary>
    /// Keyed by the lap number of the pit-in; a later value for the same lap overwrites the earlier
    /// one, so the closest timing point before the pit-in is kept.
    /// </summary>
    private Dictionary<Int32, double> lastInterTimeToInTime = new Dictionary<Int32, double>();
    private Dictionary<Int32, double> lastLoopTimeToInTime = new Dictionary<Int32, double>();
    /// <summary>
    /// Keyed by the lap number of the pit-out; only the first timing point after the pit-out is
    /// stored, later ones are skipped by ContainsKey.
    /// </summary>
    private Dictionary<Int32, double> lastOutToInterTime = new Dictionary<Int32, double>();
    private Dictionary<Int32, double> lastOutToLoopTime = new Dictionary<Int32, double>();
    private InOutTime lastIn = null;
    private InOutTime lastOut = null;
    private long currentDriverId;
    /// <summary>
    /// Race time at the end of the previous lap, used as the timing point when a lap has no inter
    /// or loop times.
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
            if (context.CurrentLap != null)
            {
                List<InOutTime> inOut;
                InOutTime lastInOut=null;
                InOutTime lastCarIn = null;

                // InOutsByLap is used without a null check here; a null map throws and is logged
                // by the catch below.
                if (context.InOutsByLap.TryGetValue(context.CurrentLap.LapNumber, out inOut) &&
                inOut != null)
                {
                    // If a lap holds several pit-ins or pit-outs, the last in list order wins.
                    foreach (InOutTime ioc in inOut)
                    {
                        if (ioc.TimeType == TimeType.IN)
                        {
                            this.lastIn = ioc;
                            lastInOut = ioc;
                        }
                        if (ioc.TimeType == TimeType.OUT)
                        {
                            this.lastOut = ioc;
                            lastCarIn = ioc;
                        }
                    }
                }

                #region [Gestion des InterTimes]
                //Best inter : gestion d'une liste d'inter pour chacun des inters
                if (!context.CurrentLap.InterTimes.IsNullOrEmpty())
                {                        
                    foreach (InterTime tpsIt in context.CurrentLap.InterTimes)
                    {
                        if (tpsIt != null)
                        {
                            if (context.CurrentLap.IsCurrentRunningLap)
                            {
                                lastintertimeId = tpsIt.Id;
                                this.currentDriverId = context.CurrentLap.DrvId.GetValueOrDefault();
                            }

                            InterTime tpsIt1;
                            // The first time of each type is stored as best; a later one replaces
                            // it only when strictly faster.
                            if (!bestIntertimes.TryGetValue(tpsIt.TimeType, out tpsIt1))
                                bestIntertimes.Add(tpsIt.TimeType, tpsIt);
                            if (tpsIt1 != null && tpsIt.IntermediaryTime < tpsIt1.IntermediaryTime)
                                bestIntertimes[tpsIt.TimeType] = tpsIt;

                            // Pit-ins on lap 1 are ignored, so no time from a previous timing
                            // point is stored for the start lap.
                            if (lastInOut != null && lastInOut.LapNumber > 1 && tpsIt.RaceTime < lastInOut.RaceTime)
                                lastInterTimeToInTime[lastInOut.LapNumber] = lastInOut.RaceTime - tpsIt.RaceTime;

                                if (lastCarIn != null && lastCarIn.LapNumber > 0 && !lastOutToInterTime.ContainsKey(lastCarIn.LapNumber) && tpsIt.RaceTime > lastCarIn.RaceTime)
                                    lastOutToInterTime.Add(lastCarIn.LapNumber, tpsIt.RaceTime - lastCarIn.RaceTime);
                        }
                    }
                }
                else
                {
                    // Without inter times the end of the previous lap stands in as the last timing
                    // point before the pit-in.
                    if (lastInOut != null && lastInOut.LapNumber > 1 && laptimeRaceTime < lastInOut.RaceTime)
                        lastInterTimeToInTime[lastInOut.LapNumber] = lastInOut.RaceTime - laptimeRaceTime;
                    // Without inter times the end of this lap stands in as the first timing point
                    // after the pit-out, and it overwrites any earlier value for that lap.
                    if (lastCarIn != null && lastCarIn.LapNumber > 0 && context.CurrentLap.Laptime > 0 && context.CurrentLap.RaceTime > lastCarIn.RaceTime)
                        lastOutToInterTime[lastCarIn.LapNumber] = context.CurrentLap.RaceTime - lastCarIn.RaceTime;
                }
                #endregion

                #region [Gestion des Sections Spéciales]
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

                            InterTime inTimeLock;
                            if (!bestXtrasectiontimes.TryGetValue(intertime.TimeType, out inTimeLock))
                            {
                                bestXtrasectiontimes.Add(intertime.TimeType, intertime);
                            }
                            if (inTimeLock != null && intertime.IntermediaryTime < inTimeLock.IntermediaryTime)
                            {
                                bestXtrasectiontimes[intertime.TimeType] = intertime;
                            }

                        }
                    }
                }

                #endregion

                #region [Gestion des LOOP]
                if (!context.CurrentLap.LoopTimes.IsNullOrEmpty())
                {
                    foreach (InterTime intertimeLocker in context.CurrentLap.LoopTimes)
                    {
                        if (intertimeLocker != null)
                        {
                            if (context.CurrentLap.IsCurrentRunningLap)
                            {
                                lastloopId = intertimeLocker.Id;
                            }

                            InterTime inTimeLocker;
                            if (!bestLoopstimes.TryGetValue(intertimeLocker.TimeType, out inTimeLocker))
                                bestLoopstimes.Add(intertimeLocker.TimeType, intertimeLocker);
                            if (inTimeLocker != null && intertimeLocker.IntermediaryTime < inTimeLocker.IntermediaryTime)
                                bestLoopstimes[intertimeLocker.TimeType] = intertimeLocker;

                            if (lastInOut != null && lastInOut.LapNumber > 1 && intertimeLocker.RaceTime < lastInOut.RaceTime)
                                lastLoopTimeToInTime[lastInOut.LapNumber] = lastInOut.RaceTime - intertimeLocker.RaceTime;

                            if (lastCarIn != null && lastCarIn.LapNumber > 0 && !lastOutToLoopTime.ContainsKey(lastCarIn.LapNumber) && intertimeLocker.RaceTime>lastCarIn.RaceTime)
                                lastOutToLoopTime.Add(lastCarIn.LapNumber, intertimeLocker.RaceTime - lastCarIn.RaceTime);
                        }
                    }
                }
                else
                {
                    if (lastInOut != null && lastInOut.LapNumber > 1 && laptimeRaceTime < lastInOut.RaceTime)
                        lastLoopTimeToInTime[lastInOut.LapNumber] = lastInOut.RaceTime - laptimeRaceTime;

                    if (lastCarIn != null && lastCarIn.LapNumber > 0 && context.CurrentLap.Laptime > 0 && context.CurrentLap.RaceTime > lastCarIn.RaceTime)
                        lastOutToLoopTime[lastCarIn.LapNumber] = context.CurrentLap.RaceTime - lastCarIn.RaceTime;
                }
                #endregion
                // Saved after both fallbacks have used it, so they still see the previous lap's
                // end.
                laptimeRaceTime = context.CurrentLap.RaceTime;

            }
        }
        catch (Exception e)
        {
            this.Model.Logger.Error(this.GetType().Name + ".CalculateIteration =>" + e.Message);
        }

    }

    public override void FinalizeCalculation(CalculationContext context)
    {
        try
        {
            if (context == null)
                return;
            if (context.Result == null)
            {
                context.Result = new LorroRix.Client.ObjectData.Calculation.CalculationResult();
                context.Result.CarId = context.CarId;
            }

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
                context.Result.LaptimeResult = new LorroRix.Client.ObjectData.Calculation.LaptimeResult();
            }

            if (this.currentDriverId > 0)
            {
                context.Result.LaptimeResult.CurrentDriverId = this.currentDriverId;
            }
            
            // The ideal lap is only set once a best lap exists, and is the sum of each best
            // sector's IntermediaryTime.
            if (context.Result.LaptimeResult.BestLaptime > 0)
            {
                context.Result.LaptimeResult.IdealLaptime = this.bestIntertimes?.Sum(e => e.Value.IntermediaryTime) ?? 0;
            }
        }
        catch (Exception e)
        {
            this.Model.Logger.Error(this.GetType().Name + ".FinalizeCalculation =>" + e.Message);
        }
    }
}
