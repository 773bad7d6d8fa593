/*
 * Saves an event for a client and can give it a different track. The event-session service saves
 * the event first. After that, when a track id is requested, the track service removes the event's
 * current track and attaches a copy of the requested one. The result carries the event, the copied
 * track, the class, the removed track id and the reset sessions.
 */
using System;
using System.Collections.Generic;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtSetEvent : MvpClientRequestTask<LorroRixModel, WcfMsgSetEvent>
    {
        public CrtSetEvent(WcfMsgSetEvent msg) : base(msg)
        {

        }

        protected override void ExecuteTask()
        {
            try
            {
                Event evt = null;
                Track copiedTrack = null;
                Class eventClass = null;
                IEnumerable<Session> resetSessions = null;
                long deletedTrackId = 0;
                string error = null;
                if (this.Msg.Arg.Event != null)
                {
                    // The class, the reset sessions and the error come back through out
                    // parameters, so all of them stay null when no event was sent.
                    evt = this.Mdl.SrvEventSession.SetEvent(this.Msg.Arg.Event, this.Msg.Arg.AdjustSessionsDates, out eventClass, out resetSessions, out error);
                }
                // Track handling runs only if the event was saved and a positive track id was
                // requested; a null, zero or negative id leaves the track untouched.
                if (evt != null && this.Msg.Arg.TrackId.HasValue && this.Msg.Arg.TrackId.Value > 0)
                {
                    var eventTrack = this.Mdl.SrvTrack.GetEventTrack(evt.Id); // an event always has only 1 track
                    if (eventTrack != null && eventTrack.TrackId != this.Msg.Arg.TrackId.Value)
                    {
                        deletedTrackId = eventTrack.TrackId; // keep to send the a TrackRemoved event
                        this.Mdl.SrvTrack.DeleteTracks(new long[] { deletedTrackId });
                    }
                    // If the event had no track, or its old track was just deleted, the requested
                    // track is duplicated onto the event. If it already uses the requested track,
                    // nothing is copied and deletedTrackId stays 0.
                    if (eventTrack == null || eventTrack.TrackId != this.Msg.Arg.TrackId.Value)
                    {
                        copiedTrack = this.Mdl.SrvTrack.DuplicateTrack(this.Msg.Arg.TrackId.Value, evt.Id);
                    }
                }
                this.Msg.Result = new WcfMsgSetEvent.Results(evt, copiedTrack, eventClass, deletedTrackId, resetSessions, this.Msg.Arg.InstanceId, error);
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(this.GetType().Name + ": " + ex.Message);
            }
        }
    }
}
