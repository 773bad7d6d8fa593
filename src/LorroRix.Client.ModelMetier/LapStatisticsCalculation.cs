/*
 * Builds lap statistics for one car from laps fed one per CalculateIteration call. Finished laps
 * are counted and summed, the fastest usable lap is tracked, and usable lap times are stacked for
 * a moving average. FinalizeCalculation turns this state into a new LaptimeResult. It averages
 * over all finished laps, averages the most recent laps that fall within a margin of the reference
 * lap time, and tags the best lap with the power mode it spent most time in, read from that lap's
 * in/out passages. The moving-average stack is dropped at finalization, so FinalizeCalculation
 * must be the last call on an instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Atom.Core;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Calculation;
using LorroRix.Client.ModelMetier;
using LorroRix.Client.ModelMetier.CalculationEngine;
using LorroRix.Client.ModelMetier.CalculationEngine.CalculationBlocs;
using LorroRix.StaticData;
using LorroRix.ObjectData.DataStream;

/// <summary>
/// Calcule le temps au tour moyen
/// </summary>
internal sealed partial class LapStatisticsCalculation : CalculationBlocBase
{
    #region Attributs de classe

    /// <summary>
    /// Counts every finished lap, usable or not; it is the divisor of the average and decides
    /// whether any result is written.
    /// </summary>
    private Int32 finishedLapCount = 0;
    /// <summary>
    /// 0 means there is no best lap yet; the first usable lap sets it.
    /// </summary>
    private double bestLaptime = 0;
    private long bestLaptimeId = 0;
    private Int32 bestLapNumber = 0;
    private double bestLaptimeRacetime = 0;
    /// <summary>
    /// Starts as standard and changes only when finalization can read both the stream config and
    /// the best lap's passages.
    /// </summary>
    private TimeType bestLaptimePowerMode = TimeType.PowerModeStandard;
    private double currentSumLaptimes = 0;
    private Int32 nbSpecialLap = 0;
    /// <summary>
    /// Usable lap times with the newest on top, consumed by the moving average.
    /// </summary>
    private Stack<double> laptimesLastN;
    private long currentDriverId;
    private double lastLaptimeRaceTime = 0;
    private Dictionary<long, SortedList<double, LorroRix.ObjectData.Calculation.Lap>> lastNBestLaptimesSortedByDriverId;
    #endregion

    public LapStatisticsCalculation(LorroRixClientModel pModel) : base(pModel)
    {
        this.laptimesLastN = new Stack<double>();
        this.lastNBestLaptimesSortedByDriverId = new Dictionary<long, SortedList<double, LorroRix.ObjectData.Calculation.Lap>>();
    }

    public override void CalculateIteration(CalculationContext context)
    {
        try
        {
            if (context == null)
                return;
            if (context.CurrentLap != null)
            {
                // Taken from every lap, running or finished, so the last lap fed decides the
                // driver.
                this.currentDriverId = context.CurrentLap.DrvId.GetValueOrDefault();
            }

            // The running lap is left out of every counter; only finished laps are counted.
            if (context.CurrentLap != null && !context.CurrentLap.IsCurrentRunningLap)
            {
                this.finishedLapCount++;

                // A zero Laptime resets this to 0 instead of keeping an earlier race time.
                this.lastLaptimeRaceTime = context.CurrentLap.Laptime > 0 ? context.CurrentLap.RaceTime : 0;

                // Only laps marked used and with a positive time can become the best or enter the
                // moving average; a tie with the current best keeps the earlier lap.
                if (context.CurrentLap.IsUsed && context.CurrentLap.Laptime > 0)
                {
                    //Best laptime : On ne prend en compte le temps de tour que si on a des infos sur les passages
                    if (this.bestLaptime == 0)
                    {
                        this.bestLaptime = context.CurrentLap.Laptime;
                        this.bestLaptimeId = context.CurrentLap.LapId;
                        this.bestLapNumber = context.CurrentLap.LapNumber;
                        this.bestLaptimeRacetime = context.CurrentLap.RaceTime;
                    }
                    else if (context.CurrentLap.Laptime < bestLaptime)
                    {
                        this.bestLaptime = context.CurrentLap.Laptime;
                        this.bestLaptimeId = context.CurrentLap.LapId;
                        this.bestLapNumber = context.CurrentLap.LapNumber;
                        this.bestLaptimeRacetime = context.CurrentLap.RaceTime;
                    }

                    //Moving Average Laptime : On ne prend en compte le temps de tour que si on a des infos sur les passages
                    laptimesLastN.Push(context.CurrentLap.Laptime);
                }

                //Sum all lap Time : prise en compte de n'importe quel temps de tour
                //Laptime total - sert à calculer le avg. On prend tous les temps de tour, même ceux non exploitable (out/in ou pas d'info de passage)
                this.currentSumLaptimes += context.CurrentLap.Laptime;

                // Special laps are counted here but still included in the sum and lap count above.
                this.nbSpecialLap += context.CurrentLap.IsSpecialLap ? 1 : 0;
            }

            // Runs on every call, including for running laps and when CurrentLap is null.
            this.AvgLaptimesCalculationMethodDispatch(context);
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

            // When at least one lap has finished, a new LaptimeResult replaces any existing one
            // and drops values other blocs set on it; with none, no LaptimeResult is written by
            // this bloc.
            if (finishedLapCount > 0)
            {
                //Calcul du Moving Average Laptime, c'est à dire la moyenne sur les n derniers tours            
                int tmpForMovingAverageLapCount = 0;
                double movingAverageSum = 0;
                int movingAverageCount = this.Model.ConfigMng.MovingAverageLapCount;

                double movingAverageDelta = context.MovingAverageLaptimeDelta;
                double referenceLaptime = context.ReferenceLaptime;
                // Pops newest first. Laps above reference plus delta are popped but not counted,
                // so the loop runs until movingAverageCount laps are accepted or the stack
                // empties. Example: with a count of 3, reference 90000, delta 5000 and stack
                // 91000, 99000, 92000, 93000, the value 99000 is skipped and the average is 92000.
                while (tmpForMovingAverageLapCount < movingAverageCount && laptimesLastN.Count > 0)
                {
                    double laptime = laptimesLastN.Pop();

                    if (!(laptime > referenceLaptime + movingAverageDelta)) // on n'avg ne prend pas en compte les temps > avgReferenceLaptime +marge
                    {
                        movingAverageSum += laptime;
                        tmpForMovingAverageLapCount++;
                    }
                }
                //Permet de savoir si on cherche à minorer par 0.
                movingAverageCount = tmpForMovingAverageLapCount == 0 ? 1 : tmpForMovingAverageLapCount;

                //Récupération du mode power pour le meilleur LapTiming
                //Seulement si bonne Config
                IDataStreamFE tmpCurrentStreamConfig = this.Model.SrvDataStream.CurrentDeserializedDataStreamConfig as IDataStreamFE;
                // Without a stream config of this type, the best lap's power mode keeps its
                // previous value.
                if (tmpCurrentStreamConfig != null)
                {
                    // FullLoadMeanTime is scaled by 1000 to match the passage race times; a value
                    // of 0 or less keeps the default.
                    Int32 meanTimeInMs = 30000; //Par défaut 30sec de moyenne de tour
                    if (tmpCurrentStreamConfig.FullLoadMeanTime > 0)
                    {
                        meanTimeInMs = tmpCurrentStreamConfig.FullLoadMeanTime * 1000;
                    }

                    // bestLapNumber stays 0 until a best lap exists, so until then the lookup uses
                    // lap 0.
                    if (context.InOutsByLap != null && context.InOutsByLap.TryGetValue(this.bestLapNumber, out List<InOutTime> bestLapInOuts) && bestLapInOuts != null)
                    {
                        double bestLapRaceTime = this.bestLaptimeRacetime;

                        // Sorting by RaceTime makes each passage's successor the next event in the
                        // lap.
                        InOutTime[] inAndOutsTimeForStatsTriee = bestLapInOuts.OrderBy(x => x.RaceTime).ToArray();
                        Int32 v = 0;
                        InOutTime tminOut;
                        InOutTime tminOut2;
                        Double curPowerModeFl;

                        Double? powerModePwr = null;
                        Double? powerModeFL = null;

                        double ratioPowerModeFL=0;
                        double ratioPowerModePW=0;

                        while (v < inAndOutsTimeForStatsTriee.Length)
                        {
                            tminOut = inAndOutsTimeForStatsTriee[v];

                            tminOut2 = (v + 1) < inAndOutsTimeForStatsTriee.Length ?
                                inAndOutsTimeForStatsTriee[v + 1] : null;

                            //Calculs seulement sur le permier passages POWER /FULL LOAD
                            if (tminOut.TimeType == TimeType.PowerModeAttack || tminOut.TimeType == TimeType.PowerModeFanboost)
                            {
                                // Duration of one mode passage: up to the next passage, cut at the
                                // best lap's end when that next passage lies after it, or up to
                                // the lap end for the last passage. With the lap ending at 200000,
                                // an Attack at 180000 followed by a passage at 190000 gives 10000.
                                curPowerModeFl = 0;
                                if (tminOut2 == null)// dernier out ou seul In de la voiture dans le lap (Lap en cours)
                                {
                                    if (bestLapRaceTime > 0)
                                    {
                                        curPowerModeFl = bestLapRaceTime - tminOut.RaceTime;
                                    }
                                }
                                else
                                {
                                    if (bestLapRaceTime > 0 && tminOut2.RaceTime > bestLapRaceTime)
                                    {
                                        curPowerModeFl = bestLapRaceTime - tminOut.RaceTime;
                                    }
                                    else
                                    {
                                        curPowerModeFl = tminOut2.RaceTime - tminOut.RaceTime;
                                    }
                                }

                                if (tminOut.TimeType == TimeType.PowerModeAttack)
                                {
                                    powerModePwr = (powerModePwr ?? 0) + curPowerModeFl;
                                }
                                else
                                {
                                    powerModeFL = (powerModeFL ?? 0) + curPowerModeFl;
                                }
                            }

                            // Ratios are computed once, at the last passage, after all durations
                            // are summed. They are clamped to 0..1 of the mean time and scaled to
                            // percent, so a negative sum gives 0; with a mean of 30000, 10000 of
                            // Attack gives about 33.3.
                            if (tminOut2 == null && this.bestLaptime > 0)
                            {
                                if (powerModeFL != null)
                                {
                                    ratioPowerModeFL = (double)powerModeFL / meanTimeInMs;
                                    ratioPowerModeFL = Math.Min(1, ratioPowerModeFL);
                                    ratioPowerModeFL = Math.Max(0, ratioPowerModeFL);
                                    ratioPowerModeFL *= 100;
                                }

                                if (powerModePwr != null)
                                {
                                    ratioPowerModePW = (double)powerModePwr / meanTimeInMs;
                                    ratioPowerModePW = Math.Min(1, ratioPowerModePW);
                                    ratioPowerModePW = Math.Max(0, ratioPowerModePW);
                                    ratioPowerModePW *= 100;
                                }
                            }

                            v++;
                        }

                        // Power mode wins only when strictly higher; equal non-zero ratios give
                        // PowerModeFanboost.
                        if(ratioPowerModeFL==0 && ratioPowerModePW== 0)
                        {
                            this.bestLaptimePowerMode = TimeType.PowerModeStandard;
                        }
                        else
                        {
                            if (ratioPowerModePW > ratioPowerModeFL)
                            {
                                this.bestLaptimePowerMode = TimeType.PowerModeAttack;
                            }
                            else
                            {
                                this.bestLaptimePowerMode = TimeType.PowerModeFanboost;
                            }
                        }                            
                    }
                }
                                    

                //Calcul Avg =(Somme des temps au tour) / (Nb de tours)
                context.Result.LaptimeResult = new LorroRix.Client.ObjectData.Calculation.LaptimeResult()
                {
                    AverageLaptime = currentSumLaptimes / (finishedLapCount == 0 ? 1 : finishedLapCount), //Cast implicit en double obligatoire pour avoir le résultat en double et pas int
                    BestLaptime = this.bestLaptime,
                    BestLaptimeId = this.bestLaptimeId,
                    BestLaptimeRacetime = this.bestLaptimeRacetime,
                    BestLaptimePowerMode = bestLaptimePowerMode,
                    SumAllLaptimes = currentSumLaptimes,
                    LapCount = finishedLapCount,
                    LastLapRaceTime = this.lastLaptimeRaceTime,
                    NbSpecialLap = this.nbSpecialLap,
                    MovingAverageLaptime = movingAverageSum / movingAverageCount,
                    CurrentDriverId = this.currentDriverId
                };
            }
        }
        catch (Exception e)
        {
            // Logged and swallowed; the finally block still drops the stack.
            this.Model.Logger.Error(this.GetType().Name + ".FinalizeCalculation =>" + e.Message);
        }
        finally
        {
            // Runs even when no lap finished or an exception occurred, so this instance can take
            // no further laps afterwards.
            laptimesLastN = null;
        }
    }
}
