/*
 * Saves race items sent by a client through the model's race-item service. The result holds the
 * returned items as an array, the request's instance id, an error text and a trailing false flag.
 * An exception is only logged.
 */
using System;
using System.Linq;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtSetRaceItems : MvpClientRequestTask<LorroRixModel, WcfMsgSetRaceItems>
    {
        public CrtSetRaceItems(WcfMsgSetRaceItems msg) : base(msg)
        {

        }

        protected override void ExecuteTask()
        {
            try
            {
                string error = null;
                var raceItems = this.Mdl.SrvRaceItem.SetRaceItems(this.Msg.Arg.RaceItems, out error);
                // If the service returns no items and gives no reason, a generic message is
                // supplied so a failed save still reports a reason.
                if (raceItems == null && string.IsNullOrEmpty(error))
                {
                    error = "Unable to set the race item(s).";
                }
                this.Msg.Result = new WcfMsgSetRaceItems.Results(raceItems?.ToArray(), this.Msg.Arg.InstanceId, error, false);
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(this.GetType().Name + ": " + ex.Message);
            }
        }
    }
}
