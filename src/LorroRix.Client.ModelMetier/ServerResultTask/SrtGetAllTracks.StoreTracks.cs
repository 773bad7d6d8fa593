/*
 * Stores every track from a get-all-tracks server reply in the model's track manager, with no
 * filtering, then announces OnGetTracksList with a null payload. A null result returns early, and
 * no message is sent.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;


namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllTracks : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllTracks>
    {
        public SrtGetAllTracks(WcfMsgGetAllTracks msg) : base(msg) { }


        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    var result = Msg.Result;
                    if (result == null) return;
                    foreach (var r in result)
                    {
                        // Tracks are applied in the order received, one SetTrack call each.
                        Mdl.TrackManager.SetTrack(r);
                    }

                    Mdl.SendMvpMsg("OnGetTracksList", null);
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + " : " + ex.Message);
            }
        }
    }
}
