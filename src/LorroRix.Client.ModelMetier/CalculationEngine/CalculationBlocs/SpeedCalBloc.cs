/*
 * Keeps, for each speed type, the fastest speed record seen across iterations. Each
 * CalculateIteration merges the speeds listed under the context's current lap number into a
 * running table. FinalizeCalculation attaches that table to ctx.Result, creating a result for the
 * car if none exists. Both methods return early on a null context, and they log exceptions and
 * swallow them.
 */
namespace LorroRix.Client.ModelMetier.CalculationEngine.CalculationBlocs
{
    using System;
    using System.Collections.Generic;
    using Atom.Core;
    using LorroRix.Client.ObjectData.Calculation;
    using LorroRix.ObjectData;
    using LorroRix.StaticData;

    public class SpeedCalBloc : CalculationBlocBase
    {
        /// <summary>
        /// This table persists across iterations, and nothing in this class clears it, so it keeps
        /// accumulating for the bloc's lifetime.
        /// </summary>
        private Dictionary<SpeedType, SpeedAc> _calculationResult = new Dictionary<SpeedType, SpeedAc>();

        public SpeedCalBloc(LorroRixClientModel model) : base(model)
        {
        }

        public override void CalculateIteration(CalculationContext ctx)
        {
            try
            {
                if (ctx == null) return;

                List<SpeedAc> currentLapSpeeds;
                // Nothing is merged unless a current lap is set and the speed map holds an entry
                // for that lap's number.
                if (ctx.CurrentLap != null && !ctx.SpeedsByLap.IsNullOrEmpty() && ctx.SpeedsByLap.TryGetValue(ctx.CurrentLap.LapNumber, out currentLapSpeeds))
                {
                    if (!currentLapSpeeds.IsNullOrEmpty())
                    {
                        SpeedAc speed;
                        foreach (var actualLapSpeed in currentLapSpeeds)
                        {
                            // On a miss, TryGetValue leaves speed null, so a new type is added and
                            // the next check is skipped. For example, the values 210, 205 and 215
                            // in turn keep 210, then 215. A tie keeps the earlier record.
                            if (!_calculationResult.TryGetValue(actualLapSpeed.SpeedAcType, out speed)) _calculationResult.Add(actualLapSpeed.SpeedAcType, actualLapSpeed);
                            if (speed != null && actualLapSpeed.SpeedAcInfo > speed.SpeedAcInfo) _calculationResult[actualLapSpeed.SpeedAcType] = actualLapSpeed;
                        }
                    }
                } 
            }
            catch (Exception ex)
            {
                Model.Logger.Error(this.GetType().Name + nameof(CalculateIteration) + nameof(Exception) + ex.Message);
            }
        }

        public override void FinalizeCalculation(CalculationContext ctx)
        {
            try
            {
                if (ctx == null) return;
                if (ctx.Result == null)
                {
                    ctx.Result = new CalculationResult();
                    ctx.Result.CarId = ctx.CarId;
                }

                ctx.Result.BestSpeedsResult = _calculationResult;
            }
            catch (Exception ex)
            {
                Model.Logger.Error(this.GetType().Name + nameof(FinalizeCalculation) + nameof(Exception) + ex.Message);
            }
        }
    }
}
