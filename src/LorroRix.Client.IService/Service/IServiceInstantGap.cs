/*
 * Declares gap view model computation from a car list and filter flags, and a class leader query,
 * both wrapped in Result.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceInstantGap
{
    Result<IEnumerable<LiveGapViewModel>> ComputeGapViewModels(string refCarName, bool refCarEnabled, bool watchedCarOnly, bool enablePassAroundFilter, bool includeGhosts, IEnumerable<CarViewModel> cars);
    Result<(IReadOnlyDictionary<string, long>, long)> GetAllLeaderByClass();
}
