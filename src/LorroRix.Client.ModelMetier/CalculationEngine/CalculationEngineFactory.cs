/*
 * Builds the configured calculation engines. The per-car lap engine gets one pre-process bloc and
 * four process blocs. It gets two post-process blocs only when the license grants the PitBoard
 * permission. The overall engine chains three blocks. The completed-laps engine runs only
 * LapCompletionBlock, with notifications off and a callback that ignores its arguments.
 */
namespace LorroRix.Client.ModelMetier.CalculationEngine
{
    using Atom.Mvp;
    using LorroRix.ObjectData;
    using LorroRix.ObjectData.Calculation;
    using LorroRix.ObjectData.Helpers;
    using LorroRix.StaticData;
    using LorroRix.Client.ModelMetier.CalculationEngine.CalculationBlocs;
	using LorroRix.Client.ObjectData.Calculation;

	public static class CalculationEngineFactory
    {
        public static ICalculationEngine CreateCalculationEngineLap(LorroRixClientModel model, long carId, bool useRaceTimeFilter, bool sendNotification)
        {
            // The fluent methods return CalculationEngineBase, so the variable has that type, and
            // the conditional chain below can be assigned back to it.
            var calculationEngine = new CalculationEngineLap(model, carId)
                .SetUseRaceTimeFilter(useRaceTimeFilter)
                .SetSendNotification(sendNotification)
                .AddPreProcessBloc(new LapsCompletedCalculationBloc(model))
                .AddProcessBloc(new LapStatisticsCalculation(model))
                .AddProcessBloc(new InterTimeCalculation(model))
                .AddProcessBloc(new SpeedCalBloc(model))
                .AddProcessBloc(new StintCalculationBloc(model))
                ;

            // Without the PitBoard permission, the engine is returned with no post-process blocs
            // at all.
            if (LicenseInformation.Instance.GetPermission(LorroRixPermissions.PitBoard))
            {
                calculationEngine = calculationEngine
                    .AddPostProcessBloc(new ExtrapolatedLapCalculation(model))
                    .AddPostProcessBloc(new StintCalculation(model));
            }

            return calculationEngine;
        }

        public static ICalculationEngine CreateCalculationEngineOverAll(LorroRixClientModel model, bool useRaceTimeFilter, bool sendNotification)
        {
            return new CalculationEngineOverAll(model)                
                .AddBlock(new BestTimesBlock(model))
                .AddBlock(new RankingBlock(model))
                .AddBlock(new GapRankingBlock(model))
                .SetUseRaceTimeFilter(useRaceTimeFilter)
                .SetSendNotification(sendNotification)
                ;
        }

        public static ICalculationEngine CreateCompletedLapsForExtrapolationCalculationEngine(LorroRixClientModel model, long carId)
        {
            return new CalculationEngineLap(model, carId)
                .SetUseRaceTimeFilter(model.SrvRaceTime.RaceTimeViewModel.IsLive == false) // If the race time is not live we can filter according to race time otherwise we can load complete Laps
                .SetSendNotification(false)
                .AddPreProcessBloc(new LapCompletionBlock(model))
                .SetResultCallback((model, result) => { return; })
                ;
        }
    }
}
