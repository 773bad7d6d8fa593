/*
 * Declares a Track store keyed by long with lookup by name and deletion by event id.
 */
namespace LorroRix.Client.IService.DataManager;

public interface ITrackManager : IReadOnlyDataManager<long, Track>
{
    void DeleteTrack(long id);
    void DeleteTrackByEventId(long eventId);
    IEnumerable<Track> GetAllTracks();
    Track GetByName(string name);
    void SetTrack(Track item);
}
