/*
 * Duplicates one track through the track service and returns the copy, or null with an error text
 * when the id is invalid or the service returns no track.
 */
using System;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtDuplicateTrack : Atom.Network.Rpc.MvpClientRequestTask<LorroRixModel, ObjectData.WcfMessages.WcfMsgDuplicateTrack>
    {
        public CrtDuplicateTrack(LorroRix.ObjectData.WcfMessages.WcfMsgDuplicateTrack msg) : base(msg) { }

        protected override void ExecuteTask()
        {
            try
            {
                ObjectData.Track? track = null;
                string? message = null;

                // Ids of zero or below never reach the service and get a distinct message, so
                // clients can tell a bad id from a failed copy.
                if (Msg.Arg.TrackId > 0)
                {
                    track = Mdl.SrvTrack.DuplicateTrack(Msg.Arg.TrackId, -1L);
                    if (track == null)
                    {
                        message = "Unable to duplicate the track.";
                    }
                }
                else
                {
                    message = "Unable to duplicate the track. Invalid track Id.";
                }

                Msg.Result = new ObjectData.WcfMessages.WcfMsgDuplicateTrack.Results(track, Msg.Arg.InstanceId, message);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
            }
        }
    }
}
