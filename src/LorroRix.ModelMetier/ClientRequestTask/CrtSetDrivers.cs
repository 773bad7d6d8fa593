/*
 * Handles a client request to save drivers. The model's car-driver service does the work, and its
 * output array, the request's instance id and an error text go back in the message result. An
 * exception is only logged as a warning.
 */
using System;
using System.Linq;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtSetDrivers : MvpClientRequestTask<LorroRixModel, WcfMsgSetDrivers>
    {
        public CrtSetDrivers(WcfMsgSetDrivers msg) : base(msg)
        {

        }

        protected override void ExecuteTask()
        {
            try
            {
                string error = null;
                var updatedDrivers = this.Mdl.SrvCarDriver.SetDrivers(this.Msg.Arg.Drivers, out error);
                // If the service returns no drivers and gives no reason, a generic message is
                // supplied so the client can tell that nothing was saved.
                if (updatedDrivers == null && string.IsNullOrEmpty(error))
                {
                    error = "Unable to set driver(s).";
                }
                this.Msg.Result = new WcfMsgSetDrivers.Results(updatedDrivers?.ToArray(), this.Msg.Arg.InstanceId, error);
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(this.GetType().Name + ": " + ex.Message);
            }
        }
    }
}
