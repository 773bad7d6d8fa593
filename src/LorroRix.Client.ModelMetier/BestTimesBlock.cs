/*
 * Accumulates session-wide bests across successive per-car results. CalculateIteration is called
 * with each car's context.CurrentOverAllResult. It keeps the lowest positive best lap with its lap
 * id, race time and car, the highest speed per SpeedType, and the lowest time per TimeType for
 * sectors, extra section times and loops. FinalizeCalculation then writes these into
 * context.Result, creating any missing sub-results, and derives an ideal lap as the sum of the
 * best sector times. All state lives in instance fields, so every iteration must come before
 * finalization.
 */
using LorroRix.ObjectData;
using LorroRix.Client.ObjectData;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Linq;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ModelMetier;
using LorroRix.Client.ModelMetier.CalculationEngine;
using LorroRix.Client.ModelMetier.CalculationEngine.CalculationBlocs;

/// <summary>
/// Calculate continuous records blocs
/// </summary>
internal sealed class BestTimesBlock : CalculationBlocBase
{
    private long _bestLaptimeCarId;
    private long _bestLaptimeId;
    /// <summary>
    /// Starts at double.MaxValue so the first positive best lap always wins. If no car ever reports
    /// one, FinalizeCalculation writes double.MaxValue, with lap id and race time left at 0.
    /// </summary>
    private double _bestLaptimeChrono = double.MaxValue;
    private double _bestLaptimeRaceTime;

    /// <summary>
    /// Keyed by speed type; holds the value object of whichever car had the highest SpeedAcInfo so
    /// far.
    /// </summary>
    private readonly Dictionary<SpeedType, SpeedAc> _bestSpeed = new Dictionary<SpeedType, SpeedAc>();
    /// <summary>
    /// The sector, extra-section and loop maps each keep, per TimeType, the InterTime with the
    /// lowest IntermediaryTime seen across cars.
    /// </summary>
    private Dictionary<TimeType, InterTime> _bestSectors = new Dictionary<TimeType, InterTime>();
    private Dictionary<TimeType, InterTime> _bestXtraTimes = new Dictionary<TimeType, InterTime>();
    private Dictionary<TimeType, InterTime> _bestLoops = new Dictionary<TimeType, InterTime>();

    public BestTimesBlock(LorroRixClientModel model) : base(model) { }

    public override void CalculateIteration(CalculationContext context)
    {
        try
        {
            // Without a current car result there is nothing to compare, and the stored bests stay
            // as they are.
            if (context?.CurrentOverAllResult == null)
            {
                return;
            }

            var carResult = context.CurrentOverAllResult;

            #region Laptime
            // A zero or negative best lap counts as no lap. Strict < keeps the earlier car on a
            // tie. Example: car A reports 92.5, then car B reports 91.8, so B's lap, lap id, race
            // time and car id replace A's.
            if (carResult.LaptimeResult != null &&
                carResult.LaptimeResult.BestLaptime > 0 &&
                carResult.LaptimeResult.BestLaptime < _bestLaptimeChrono)
            {
                _bestLaptimeChrono = carResult.LaptimeResult.BestLaptime;
                _bestLaptimeId = carResult.LaptimeResult.BestLaptimeId;
                _bestLaptimeRaceTime = carResult.LaptimeResult.BestLaptimeRacetime;
                _bestLaptimeCarId = carResult.CarId;
            }
            #endregion

            #region Speeds
            if (carResult.BestSpeedsResult != null)
            {
                foreach (var v in carResult.BestSpeedsResult)
                {
                    // A new speed type is stored as given; currentSpeedType stays null so the
                    // entry below is set to the same value again.
                    if (!_bestSpeed.TryGetValue(v.Key, out var currentSpeedType))
                    {
                        _bestSpeed.Add(v.Key, v.Value);
                    }

                    // When the incoming SpeedAcInfo is null, value1 < value2 is false, so an entry
                    // without a speed never displaces a stored entry that has one.
                    float? value1 = currentSpeedType?.SpeedAcInfo;
                    float? value2 = v.Value?.SpeedAcInfo;

                    // A missing stored speed is always replaced; otherwise only a higher speed
                    // replaces it.
                    if (value1 == null || value1 < value2)
                    {
                        _bestSpeed[v.Key] = v.Value;
                    }
                }
            }
            #endregion

            #region Inter times result

            #region XtraTime Sectors

            if (carResult.InterTimeResult != null && carResult.InterTimeResult.BestSectors != null)
            {
                foreach (var v in carResult.InterTimeResult.BestSectors)
                {
                    // Same add-then-compare pattern as the speeds: for a new key currentSector is
                    // null, so the assignment below rewrites the value just added.
                    if (!_bestSectors.TryGetValue(v.Key, out var currentSector))
                    {
                        _bestSectors.Add(v.Key, v.Value);
                    }

                    // Here value1 is the incoming time and value2 the stored one, the reverse of
                    // the speed block. An incoming null time never replaces a stored time.
                    // Example: stored 31.2, incoming 30.9, so the incoming sector is kept.
                    double? value1 = v.Value?.IntermediaryTime;
                    double? value2 = currentSector?.IntermediaryTime;

                    // A missing stored time is always replaced; otherwise only a lower time
                    // replaces it.
                    if (value2 == null || value1 < value2)
                    {
                        _bestSectors[v.Key] = v.Value;
                    }
                }
            }
            #endregion

            #region XtraTimes

            // Extra section times follow the sector rule: the lowest IntermediaryTime per TimeType
            // wins, and a null stored time is always overwritten.
            if (carResult.XtraSectionTimeResult != null && carResult.XtraSectionTimeResult.BestSectors != null)
            {
                foreach (var v in carResult.XtraSectionTimeResult.BestSectors)
                {
                    if (!_bestXtraTimes.TryGetValue(v.Key, out var currentXtraTimes))
                    {
                        _bestXtraTimes.Add(v.Key, v.Value);
                    }

                    double? value1 = v.Value?.IntermediaryTime;
                    double? value2 = currentXtraTimes?.IntermediaryTime;

                    if (value2 == null || value1 < value2)
                    {
                        _bestXtraTimes[v.Key] = v.Value;
                    }
                }
            }
            #endregion

            #endregion

            #region Loop Time Result

            #region Loops

            // Loops use the same rule, keeping the lowest IntermediaryTime per TimeType across
            // cars.
            if (carResult.LoopTimeResult != null && carResult.LoopTimeResult.BestLoops != null)
            {
                foreach (var v in carResult.LoopTimeResult.BestLoops)
                {
                    if (!_bestLoops.TryGetValue(v.Key, out var currentLoop))
                    {
                        _bestLoops.Add(v.Key, v.Value);
                    }

                    double? value1 = v.Value?.IntermediaryTime;
                    double? value2 = currentLoop?.IntermediaryTime;

                    if (value2 == null || value1 < value2)
                    {
                        _bestLoops[v.Key] = v.Value;
                    }
                }
            }

            #endregion

            #endregion
        }
        catch (Exception ex)
        {
            // Only the message is logged. Bests updated before the throw stay in the fields, and
            // later calls go on from that state.
            Model.Logger.Error($"{this.GetType().Name}.CalculateIteration() : {ex.Message}");
        }
    }

    public override void FinalizeCalculation(CalculationContext context)
    {
        try
        {
            if (context == null)
            {
                return;
            }

            if (context.Result == null)
            {
                // A newly built result gets CarId long.MinValue. Each sub-result below is created
                // only when absent, so fields already set on existing ones are kept.
                context.Result = new CalculationResult { CarId = long.MinValue };
            }
            if (context.Result.LaptimeResult == null)
            {
                context.Result.LaptimeResult = new LaptimeResult();
            }

            if (context.Result.InterTimeResult == null)
            {
                context.Result.InterTimeResult = new InterTimeResult();
            }

            if (context.Result.LoopTimeResult == null)
            {
                context.Result.LoopTimeResult = new LoopTimeResult();
            }

            if (context.Result.XtraSectionTimeResult == null)
            {
                // The extra-section container is built with the constructor flag set to true,
                // unlike the plain InterTimeResult above.
                context.Result.XtraSectionTimeResult = new InterTimeResult(true);
            }

            // The collections are assigned wholesale, replacing any already on the result.
            context.Result.BestSpeedsResult = _bestSpeed;
            context.Result.InterTimeResult.BestSectors = _bestSectors;
            context.Result.LoopTimeResult.BestLoops = _bestLoops;
            context.Result.XtraSectionTimeResult.BestSectors = _bestXtraTimes;

            context.Result.LaptimeResult.BestLaptime = _bestLaptimeChrono;
            context.Result.LaptimeResult.BestLaptimeId = _bestLaptimeId;
            context.Result.LaptimeResult.BestLaptimeRacetime = _bestLaptimeRaceTime;
            // The ideal lap sums the per-sector bests, which may come from different cars.
            // Example: best sectors 30.1, 31.0 and 29.9 give 91.0. With no sectors stored the sum
            // is 0.
            context.Result.LaptimeResult.IdealLaptime = _bestSectors?.Sum(v => v.Value.IntermediaryTime) ?? 0;
        }
        catch (Exception ex)
        {
            Model.Logger.Error($"{this.GetType().Name}.FinalizeCalculation() : {ex.Message}");
        }
    }
}
