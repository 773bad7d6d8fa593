/*
 * Saves race messages sent by a client through the model's race-message service. The returned
 * messages become an array in the result, together with the request's instance id and any error.
 * An exception is only logged as a warning.
 */
using System;
using System.Linq;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtSetRaceMessages : MvpClientRequestTask<LorroRixModel, WcfMsgSetRaceMessages>
    {
        public CrtSetRaceMessages(WcfMsgSetRaceMessages msg) : base(msg)
        {

        }

        protected override void ExecuteTask()
        {
            try
            {
                string error = null;
                var raceMessages = this.Mdl.SrvRaceMsg.SetRaceMessages(this.Msg.Arg.RaceMessages, out error);
                // A null return with no error from the service gets a generic message, so the
                // client is always told why no messages were saved.
                if (raceMessages == null && string.IsNullOrEmpty(error))
                {
                    error = "Unable to set the race message(s).";
                }
                this.Msg.Result = new WcfMsgSetRaceMessages.Results(raceMessages?.ToArray(), this.Msg.Arg.InstanceId, error);
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(this.GetType().Name + ": " + ex.Message);
            }
        }
    }
}
