/*
 * Declares building one car's scheduler item, with an out total duration and a default height of
 * 50, and listing race statistics view models.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceRaceStatistics
{
    CarItem CreateCarItem(long carId, SynchronizationContext synchronizationContext, SchedulerOptions schedulerOptions, out double totalCarItemDuration, double currentHeight = 50);
    IEnumerable<RaceStatisticsViewModel> GetRaceStatisticsViewModels(SynchronizationContext syncCtx);
}
