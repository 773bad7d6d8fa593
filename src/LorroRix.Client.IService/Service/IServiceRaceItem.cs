/*
 * Declares race item requests and per-session queries: flags, the current flag, the race start
 * item and the track status between two passing times.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceRaceItem
{
    void AskDeleteRaceItems(IEnumerable<long> ids);
    void AskSetRaceItems(IEnumerable<RaceItem> raceItems);
    IEnumerable<RaceItemViewModel> GetAllFlags(long sessionId, double maxRacetime = -1, bool includedYellow = false);
    IEnumerable<RaceItem> GetAllRaceItems(long sessionId, bool useRaceTimeFilter = true);
    RaceItem GetCurrentFlagRaceItem(long sessionId, double maxRacetime = -1);
    RaceItem GetRaceStartItem(long sessionId);
    /// <summary>
    /// endPassingTime defaults to double.MaxValue when only the start passing time is given.
    /// </summary>
    TrackStatus GetTrackStatus(long sessionId, double startPassingTime, double endPassingTime = double.MaxValue, bool getLastTrackCondition = false);
    IRaceItemManager RaceItemMng { get; }
}
