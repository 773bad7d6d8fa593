/*
 * Exposes the per-car, overall and extrapolated-lap managers. It adds per-car set and delete of
 * extrapolated laps, plus two Ask methods that clear all laps or send one car's laps.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceCalculation
{
    void AskClearAllExtrapolatedLaps();
    void AskSendExtrapolationToAll(long carId, IEnumerable<LapExtrapolated> exLaps, bool clearAllBeforeAdd);
    ICalculationResultManager CalculResultByCarManager { get; }
    ICalculationOverallResultManager<CalculationResult> CalculResultOverallManager { get; }
    void DeleteExtrapolatedLaps(long carId);
    ILapExtrapolatedManager LapExtrapolatedManager { get; }
    IEnumerable<LapExtrapolated> SetExtrapolatedLaps(long carId, IEnumerable<LapExtrapolated> extrapolatedLaps);
}
