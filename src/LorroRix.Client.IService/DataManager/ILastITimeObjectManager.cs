/*
 * Declares per-car storage of one ITimeObject; setting also takes a race time filter value.
 */
namespace LorroRix.Client.IService.DataManager;

public interface ILastITimeObjectManager
{
    void Clear();
    ITimeObject GetLastITimeObject(long carId);
    void SetLastITimeObject(ITimeObject item, double currentRacetimeFilter);
}
