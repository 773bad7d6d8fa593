/*
 * Saves in and out times sent by a client through the model's times service. The result holds the
 * returned times as an array, the request's instance id and an error text. An exception is only
 * logged.
 */
using System;
using System.Linq;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtSetInOutTimes : MvpClientRequestTask<LorroRixModel, WcfMsgSetInOutTimes>
    {
        public CrtSetInOutTimes(WcfMsgSetInOutTimes msg) : base(msg)
        {
            
        }

        protected override void ExecuteTask()
        {
            try
            {
                string error = null;
                var inOutTimes = this.Mdl.SrvTimes.SetInOutTimes(this.Msg.Arg.InOutTimes, out error);
                // A null return with no error from the service gets a generic message, so a failed
                // save is never reported without a reason.
                if (inOutTimes == null && string.IsNullOrEmpty(error))
                {
                    error = "Unable to set in out time(s).";
                }
                this.Msg.Result = new WcfMsgSetInOutTimes.Results(inOutTimes?.ToArray(), this.Msg.Arg.InstanceId, error);
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(this.GetType().Name + ": " + ex.Message);
            }
        }
    }
}
