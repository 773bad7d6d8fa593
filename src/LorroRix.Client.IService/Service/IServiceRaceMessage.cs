/*
 * Declares per-session race message queries, optionally filtered by race time, and a cross-thread
 * bindable list of view models.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceRaceMessage
{
    IEnumerable<RaceMessage> GetAllRaceMessages(long sessionId, bool useRaceTimeFilter = true);
    RaceMessageViewModel GetLastRaceMessage(long sessionId, bool useRaceTimeFilter = true);
    CrossThreadBindingList<RaceMessageViewModel> ViewModelMessages { get; }
}
