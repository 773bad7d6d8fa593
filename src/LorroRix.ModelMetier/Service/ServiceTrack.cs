/*
 * Manages tracks by passing reads, writes, copies and deletes to the track repository of the
 * injected database manager, and returns null or false on rejected input or after a logged
 * exception. SetTracksAndNotifyClients saves through SetTracks and then broadcasts the stored
 * tracks to every client over the gRPC server. Before saving, SetTracks compares each non-default
 * track that has a positive parent id with its stored copy. It reports the ids whose
 * IsFLoutsideINOUT flag differs.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.IDatabase;
using LorroRix.IService;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.ModelMetier.Service
{
    public class ServiceTrack : Service<LorroRixModel>, IServiceTrack
    {
        #region PRIVATE
        readonly IDbManager _db;

        #endregion PRIVATE

        #region PUBLIC
        public ServiceTrack(IDbManager db)
        {
            _db = db;
        }



        #region METHODS

        /// <summary>
        /// There is no argument to check, so a null result is either a caught exception or whatever
        /// the repository itself returns.
        /// </summary>
        public IEnumerable<Track> GetAllDefaultTracks()
        {
            try
            {
                return _db.TrackRepo.GetAllDefaultTracks();
            }
            catch (Exception e)
            {
                Mdl.Logger.Error("GetAllDefaultTracks error " + e.Message);
            }
            return null;
        }

        public Track DuplicateTrack(long id, long parentId)
        {
            try
            {
                // Only the source id is checked; parentId is passed through as given, including
                // zero or negative values.
                if (id <= 0)
                    return null;

                return _db.TrackRepo.DuplicateTrack(id, parentId);
            }
            catch (Exception e)
            {
                Mdl.Logger.Error("DuplicateTrack error " + e.Message);
            }
            return null;
        }

        public Track GetEventTrack(long eventId)
        {
            try
            {
                if (eventId <= 0)
                    return null;

                return _db.TrackRepo.GetTrackEvent(eventId);
            }
            catch (Exception e)
            {
                Mdl.Logger.Error("GetEventTrack error " + e.Message);
            }

            return null;
        }

        public Track GetTrack(long trkId)
        {
            try
            {
                if (trkId <= 0)
                    return null;

                return _db.TrackRepo.GetTrack(trkId);
            }
            catch (Exception e)
            {
                Mdl.Logger.Error("GetTrack error " + e.Message);
            }

            return null;
        }

        public void SetTracksAndNotifyClients(IEnumerable<Track> tracks)
        {
            try
            {
                if (tracks.IsNullOrEmpty())
                    return;

                // The list is built once so that SetTracks can enumerate it twice, in its
                // comparison loop and in the save. The pit-position ids it reports are not used
                // here.
                IEnumerable<Track> tracksSet = SetTracks(tracks.ToList(), out IEnumerable<long> trackIdsWithNewPitPosition);
                // Null means nothing was saved or SetTracks failed, so no clients are notified.
                if (tracksSet is not null)
                {
                    // The same stored tracks fill both the arguments and the results of the
                    // message, each paired with Guid.Empty.
                    WcfMsgSetTracks notifyMessage = new WcfMsgSetTracks(new WcfMsgSetTracks.Arguments(tracksSet.ToArray(), Guid.Empty));
                    notifyMessage.Result = new WcfMsgSetTracks.Results(tracksSet.ToArray(), Guid.Empty, null);

                    // The tracks are already saved at this point, so an exception from the
                    // broadcast is only logged.
                    Mdl.GrpcServer.SendToAllClient(notifyMessage);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Error("SetTracksAndNotifyClients error " + e.Message);
            }
        }

        public IEnumerable<Track> SetTracks(IEnumerable<Track> tracks, out IEnumerable<long> trackIdsWithNewPitPosition)
        {
            List<long> changedTrackIds = new List<long>();

            try
            {
                if (tracks.IsNullOrEmpty())
                {
                    trackIdsWithNewPitPosition = null;
                    return null;
                }

                // check for new pit in ,out
                foreach (Track trk in tracks)
                {
                    // Only tracks with a positive parent id that are not default tracks get
                    // compared; the others are saved without a check.
                    if (trk.ParentId.HasValue)
                    {
                        if (trk.ParentId.Value > 0 && !trk.IsDefault)
                        {
                            // This read happens before the save below, so it sees the old flag: a
                            // stored true against an incoming false marks the id as changed. A
                            // track that is not yet stored is skipped.
                            Track storedTrack = _db.TrackRepo.GetTrack(trk.TrackId);
                            if (storedTrack is not null && storedTrack.IsFLoutsideINOUT != trk.IsFLoutsideINOUT)
                                changedTrackIds.Add(storedTrack.TrackId);
                        }
                    }
                }

                // Set before the save; if the save throws, the catch path replaces it with null.
                trackIdsWithNewPitPosition = changedTrackIds;
                return _db.TrackRepo.SetTracks(tracks);
            }
            catch (Exception e)
            {
                Mdl.Logger.Error("SetTrack error " + e.Message);
            }

            // The out parameter must also be assigned on the exception path, so the caller gets
            // null instead of the partly filled list.
            trackIdsWithNewPitPosition = null;
            return null;
        }

        public bool DeleteTracks(IEnumerable<long> ids)
        {
            try
            {
                // Null or empty ids return false without calling the repository.
                if (ids.IsNullOrEmpty())
                    return false;

                return _db.TrackRepo.DeleteAllTracks(ids);
            }
            catch (Exception e)
            {
                Mdl.Logger.Error("DeleteTrack error " + e.Message);
            }

            return false;
        }
        #endregion METHODS

        #endregion PUBLIC
    }
}
