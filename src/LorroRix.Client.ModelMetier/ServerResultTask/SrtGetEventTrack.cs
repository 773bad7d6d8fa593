/*
 * Accepts one track from a get-event-track reply if it is a default track or its ParentId equals
 * the event currently chosen in the model. It stores that track and republishes it as set-track
 * results. Any other track is ignored, and no message is sent.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;


namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetEventTrack : MvpServerResultTask<LorroRixClientModel, WcfMsgGetEventTrack>
    {
        public SrtGetEventTrack(WcfMsgGetEventTrack msg) : base(msg) { }


        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    var result = Msg.Result;
                    if (result == null) return;
                    // Example: with CurrentEventId 12, a non-default track with ParentId 12 is
                    // accepted, while one with ParentId 9 is skipped.
                    if (result != null && (result.IsDefault || result.ParentId == Mdl.SrvContextSelector.CurrentEventId))
                    {
                        Mdl.TrackManager.SetTrack(result);
                        // The track is wrapped in a one-element array, and the results' other two
                        // arguments are set to Guid.Empty and null.
                        Mdl.SendMvpMsg(LorroRixMvpMessages.Action.SetTrackResults, new WcfMsgSetTracks.Results(new[] { result }, Guid.Empty, null));
                    }
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + " : " + ex.Message);
            }
        }
    }
}
