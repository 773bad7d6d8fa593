/*
 * Saves media record details sent by a client through the model's media-record service. The
 * returned records become an array in the result, together with the request's instance id and any
 * error. An exception is only logged as a warning.
 */
using System;
using System.Linq;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtSetMediaRecordInfos : MvpClientRequestTask<LorroRixModel, WcfMsgSetMediaRecordInfos>
    {
        public CrtSetMediaRecordInfos(WcfMsgSetMediaRecordInfos msg) : base(msg)
        {

        }

        protected override void ExecuteTask()
        {
            try
            {
                string error = null;
                var mediaRecords = this.Mdl.SrvMediaRecord.SetMediaRecordInfos(this.Msg.Arg.MediaRecordInfos, out error);
                // If the service returns no records and gives no reason, a generic message is
                // supplied so the client still learns that the save failed.
                if (mediaRecords == null && string.IsNullOrEmpty(error))
                {
                    error = "Unable to set the media record(s).";
                }
                this.Msg.Result = new WcfMsgSetMediaRecordInfos.Results(mediaRecords?.ToArray(), this.Msg.Arg.InstanceId, error);
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(this.GetType().Name + ": " + ex.Message);
            }
        }
    }
}
