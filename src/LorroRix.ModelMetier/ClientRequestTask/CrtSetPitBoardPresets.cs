/*
 * Saves pit-board presets sent by a client through the model's pit-board service. The returned
 * presets, the request's instance id and an error text form the message result. An exception is
 * only logged as a warning.
 */
using System;
using System.Linq;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtSetPitBoardPresets : MvpClientRequestTask<LorroRixModel, WcfMsgSetPitBoardPresets>
    {
        public CrtSetPitBoardPresets(WcfMsgSetPitBoardPresets msg) : base(msg)
        {

        }

        protected override void ExecuteTask()
        {
            try
            {
                string error = null;
                var presets = this.Mdl.SrvPitBoard.SetPresets(
                    this.Msg.Arg.Presets, out error);
                // A null return with no error from the service gets a generic message, so the
                // client always sees why no presets were saved.
                if (presets == null && string.IsNullOrEmpty(error))
                {
                    error = "Unable to set preset(s).";
                }
                this.Msg.Result = new WcfMsgSetPitBoardPresets.Results(presets?.ToArray(), this.Msg.Arg.InstanceId, error);
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(this.GetType().Name + ": " + ex.Message);
            }
        }
    }
}
