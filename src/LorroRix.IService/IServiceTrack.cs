/*
 * Manages tracks: the default tracks, an event's track, a track by id, saving, duplication and
 * deletion. Saving returns, through an out list, the ids of tracks with a new pit position. A
 * second save variant also notifies clients.
 */
using System.Collections.Generic;
using Atom.Mvp;
using LorroRix.ObjectData;
using LorroRix.StaticData;
using Track = LorroRix.ObjectData.Track;

namespace LorroRix.IService
{
    public interface IServiceTrack : Atom.Mvp.IService
    {
        IEnumerable<Track> GetAllDefaultTracks();
        Track GetEventTrack(long eventId);
        Track GetTrack(long trkId);
        IEnumerable<Track> SetTracks(IEnumerable<Track> tracks, out IEnumerable<long> trackIdsWithNewPitPosition);
        void SetTracksAndNotifyClients(IEnumerable<Track> tracks);
        /// <summary>
        /// Takes the id of the track to copy and a parent id.
        /// </summary>
        Track DuplicateTrack(long id, long parentId);
        bool DeleteTracks(IEnumerable<long> ids);
    }
}
