/*
 * Declares get, set and delete of one unkeyed overall result of type T.
 */
namespace LorroRix.Client.IService.DataManager;

public interface ICalculationOverallResultManager<T>
{
    void DeleteCalculationResult();
    T GetOverallCalculationResult();
    void SetOverallCalculationResult(T item);
}
