/*
 * Declares track requests with an optional async mode, export and import of track files, lookups
 * of default tracks and of an event's track, and the track manager.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceTrack
{
    void AskDeleteTracks(IEnumerable<long> trackIds, bool async = false);
    void AskDuplicateTrack(long trackId, bool async = false);
    IEnumerable<Track> AskSetTracks(IEnumerable<Track> tracks, bool async = false);
    void ExportTrack(long trackId, string fullName);
    IEnumerable<Track> GetAllDefaultTracks();
    Track GetEventTrack(long eventId);
    void ImportTrack(string fullName, Func<string, bool> askForConfirmation);
    ITrackManager TrackMgr { get; }
}
