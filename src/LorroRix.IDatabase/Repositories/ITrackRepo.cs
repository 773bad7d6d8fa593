/*
 * Tracks are read as defaults, per event or by id, written in a batch and deleted by ids.
 * DuplicateTrack takes a track id and a parent id.
 */
using LorroRix.ObjectData;

namespace LorroRix.IDatabase.Repositories;

public interface ITrackRepo
{
    IEnumerable<Track> GetAllDefaultTracks();
    Track GetTrackEvent(long eventID);
    Track GetTrack(long id);
    Track DuplicateTrack(long id, long parentId);
    IEnumerable<Track> SetTracks(IEnumerable<Track> tracks);
    bool DeleteAllTracks(IEnumerable<long> ids);
}
