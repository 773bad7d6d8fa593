/*
 * Declares a RaceMessage store keyed by long with per-session listing and deletion.
 */
namespace LorroRix.Client.IService.DataManager;

public interface IRaceMessageManager : IReadOnlyDataManager<long, RaceMessage>
{
    void DeleteRaceMessage(long id);
    void DeleteRaceMessageBySession(long sessionId);
    IEnumerable<RaceMessage> GetAllRaceMessageBySession(long sessionId);
    void SetRaceMessage(RaceMessage item);
}
