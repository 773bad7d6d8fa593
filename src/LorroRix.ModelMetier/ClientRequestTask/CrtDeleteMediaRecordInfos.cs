/*
 * Deletes the media record infos sent in the request through the media record service, then sets
 * the message Result to those infos on success or null, with the instance id and any error.
 * Exceptions are logged as warnings.
 */
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtDeleteMediaRecordInfos : MvpClientRequestTask<LorroRixModel, WcfMsgDeleteMediaRecordInfos>
    {
        public CrtDeleteMediaRecordInfos(WcfMsgDeleteMediaRecordInfos msg) : base(msg) { }

        protected override void ExecuteTask()
        {
            try
            {
                var success = false;
                string? error = null;

                if (!Msg.Arg.MediaRecordInfos.IsNullOrEmpty())
                {
                    success = Mdl.SrvMediaRecord.DeleteMediaRecordInfos(Msg.Arg.MediaRecordInfos, out error);

                    // Fallback text for a failed call that returned no error message.
                    if (!success && string.IsNullOrEmpty(error)) error = $"Unable to delete the media record(s)";
                }

                Msg.Result = new(success ? Msg.Arg.MediaRecordInfos : null, Msg.Arg.InstanceId, error);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
            }
        }
    }
}
