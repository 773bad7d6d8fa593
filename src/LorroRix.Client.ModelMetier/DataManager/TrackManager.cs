/*
 * Keeps tracks in a concurrent dictionary keyed by TrackId. Tracks are found by event parent id or
 * by name through linear scans of all values. SetTrack, DeleteTrack and DeleteTrackByEventId all
 * use TrackId as the key, so it must be unique per track.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using Atom.Mvp;

using LorroRix.Client.IService.DataManager;
using LorroRix.ObjectData;

namespace LorroRix.Client.ModelMetier.DataManager
{
    public sealed class TrackManager : DataManagerConcurrentDictionnaryReadOnly<long, Track>, ITrackManager
    {
        public TrackManager() : base()
        {
        }

        #region ITrackManager membres

        public IEnumerable<Track> GetAllTracks()
        {
            return Values ?? Enumerable.Empty<Track>();
        }

        /// <summary>
        /// add or update a track in data manager
        /// </summary>
        /// <param name="item">Track</param>
        public void SetTrack(Track item)
        {
            if (item == null)
            {
                return;
            }

            // The key is TrackId, so two items with the same TrackId share one entry.
            AddValue(item.TrackId, item);
        }

        /// <summary>
        /// delete a track from the data manager by its id
        /// </summary>
        /// <param name="id">Track id</param>
        public void DeleteTrack(long id)
        {
            if (id <= 0)
            {
                return;
            }
            DeleteValue(id);
        }

        public void DeleteTrackByEventId(long eventId)
        {
            if (eventId <= 0)
            {
                return;
            }
            // The loop stops after the first track whose ParentId equals eventId, so at most one
            // track is deleted per call. Tracks with no ParentId are skipped.
            foreach (Track track in GetAllTracks())
            {
                if (track.ParentId.HasValue)
                {
                    if (track.ParentId.Value == eventId)
                    {
                        DeleteTrack(track.TrackId);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// get a track by its name
        /// </summary>
        /// <param name="name">Track name</param>
        /// <returns>Track or null</returns>
        public Track GetByName(string name)
        {
            Track track = null;
            // Uses string equality, which is ordinal and case sensitive, and returns the first
            // match in enumeration order, or null when none matches. A null name matches a track
            // whose TrackName is null.
            foreach (Track currentTrack in GetAllTracks())
            {
                if (currentTrack.TrackName == name)
                {
                    track = currentTrack;
                    break;
                }
            }
            return track;
        }

        #endregion
    }
}
