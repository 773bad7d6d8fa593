/*
 * Deletes tracks by id through the track service and replies with the requested ids, the instance
 * id and an error text when the service reports failure.
 */
using System;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtDeleteTracks : Atom.Network.Rpc.MvpClientRequestTask<LorroRixModel, ObjectData.WcfMessages.WcfMsgDeleteTracks>
    {
        public CrtDeleteTracks(ObjectData.WcfMessages.WcfMsgDeleteTracks msg) : base(msg)
        { }

        protected override void ExecuteTask()
        {
            try
            {
                var success = Mdl.SrvTrack.DeleteTracks(Msg.Arg.TrackIds);
                var message = success ? null : "Unable to delete the tracks. Check server logs.";

                // The requested ids are returned whether or not the delete succeeded, so only the
                // message signals the outcome.
                Msg.Result = new ObjectData.WcfMessages.WcfMsgDeleteTracks.Results(Msg.Arg.TrackIds, Msg.Arg.InstanceId, message);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
            }
        }
    }
}
