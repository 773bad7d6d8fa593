namespace LorroRix.Client.ModelMetier.CalculationEngine.CalculationBlocs
{
    using System;
    using LorroRix.Client.ObjectData.Calculation;
    using LorroRix.ObjectData.Calculation;

    /// <summary>
    /// Pre-process bloc: turns each real lap (the running lap included) into the completed lap the
    /// process blocs then iterate, and hands the list to the result.
    /// </summary>
    public class LapsCompletedCalculationBloc : CalculationBlocBase
    {
        public LapsCompletedCalculationBloc(LorroRixClientModel model) : base(model)
        {
        }

        public override void CalculateIteration(CalculationContext ctx)
        {
            if (ctx?.CurrentLap == null) return;
            Lap l = ctx.CurrentLap;
            ctx.LapsCompleted.Add(new LapCompleted
            {
                LapId = l.LapId, CarId = l.CarId, DrvId = l.DrvId, LapNumber = l.LapNumber, Laptime = l.Laptime,
                PassingTime = l.PassingTime, RaceTime = l.RaceTime, SessionId = l.SessionId, NbPitstop = l.NbPitstop,
                IsCurrentRunningLap = l.IsCurrentRunningLap, IsSpecialLap = l.IsSpecialLap, IsUsed = l.IsUsed,
                IsRetired = l.IsRetired, IsRetiredLapNumber = l.IsRetiredLapNumber, TyreLapCount = l.TyreLapCount,
                Comment = l.Comment, InterTimes = l.InterTimes, LoopTimes = l.LoopTimes, XtraSectionTimes = l.XtraSectionTimes,
            });
        }

        public override void FinalizeCalculation(CalculationContext ctx)
        {
            if (ctx == null) return;
            ctx.Result ??= new CalculationResult { CarId = ctx.CarId };
            ctx.Result.LapsCompleted = ctx.LapsCompleted;
        }
    }

    /// <summary>
    /// Same pass for the extrapolation engine, whose own result is thrown away: the completed laps
    /// are written on the car's stored result, where the extrapolation reads them.
    /// </summary>
    public class LapCompletionBlock : LapsCompletedCalculationBloc
    {
        public LapCompletionBlock(LorroRixClientModel model) : base(model)
        {
        }

        public override void FinalizeCalculation(CalculationContext ctx)
        {
            try
            {
                var stored = ctx == null ? null : Model.CalculByCarResultManager.GetCalculationResult(ctx.CarId);
                if (stored == null) return;
                stored.SetWritable(Model.CalculByCarResultManager);
                stored.LapsCompletedForExtrapolation = ctx.LapsCompleted;
                stored.SetReadOnly(Model.CalculByCarResultManager);
            }
            catch (Exception ex)
            {
                Model.Logger.Error(GetType().Name + "." + nameof(FinalizeCalculation) + ": " + ex.Message);
            }
        }
    }
}
