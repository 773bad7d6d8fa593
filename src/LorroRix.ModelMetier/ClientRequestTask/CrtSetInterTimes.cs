/*
 * Saves intermediate times sent by a client through the model's times service. The result holds
 * the returned times as an array, the request's instance id and an error text. An exception is
 * only logged.
 */
using System;
using System.Linq;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtSetInterTimes : MvpClientRequestTask<LorroRixModel, WcfMsgSetInterTimes>
    {
        public CrtSetInterTimes(WcfMsgSetInterTimes msg) : base(msg)
        {
            
        }

        protected override void ExecuteTask()
        {
            try
            {
                string error = null;
                var interTimes = this.Mdl.SrvTimes.SetInterTimes(this.Msg.Arg.InterTimes, out error);
                // A null return with no error from the service gets a generic message, so the
                // client always receives a reason for a failed save.
                if (interTimes == null && string.IsNullOrEmpty(error))
                {
                    error = "Unable to set the inter time(s).";
                }
                this.Msg.Result = new WcfMsgSetInterTimes.Results(interTimes?.ToArray(), this.Msg.Arg.InstanceId, error);
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(this.GetType().Name + ": " + ex.Message);
            }
        }
    }
}
