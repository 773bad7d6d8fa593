/*
 * Declares a CalculationResult store keyed by long. It adds per-car get and set, rank field
 * updates, and a leader query returning main-class car ids plus one overall leader id.
 */
namespace LorroRix.Client.IService.DataManager;

public interface ICalculationResultManager : IReadOnlyDataManager<long, CalculationResult>
{
    IEnumerable<CalculationResult> GetAllCalculationResultNotNull();
    (IEnumerable<long> carsIdsMainClass, long carIdLeaderIdAllCars) GetAllLeaderByClass();
    CalculationResult GetCalculationResult(long carId);
    IEnumerable<long> GetCarIds();
    void SetCalculationResult(CalculationResult item);
    void UpdateRankResultProperty(long carId, RankResult rkResToUpdate);
    void UpdateRankCategoryResultProperty(long carId, RankResult rkCategoryResToUpdate);
}
