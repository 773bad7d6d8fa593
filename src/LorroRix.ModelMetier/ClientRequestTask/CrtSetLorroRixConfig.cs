/*
 * Replaces the configuration held by the model's config service when the client sends one. The
 * current configuration is then returned as the message result, so a request with no configuration
 * reads it without changing it.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtSetLorroRixConfig : MvpClientRequestTask<LorroRixModel, WcfMsgSetLorroRixConfig>
    {
        public CrtSetLorroRixConfig(WcfMsgSetLorroRixConfig msg) : base(msg)
        {

        }

        protected override void ExecuteTask()
        {
            try
            {
                if (this.Msg.Arg != null)
                {
                    this.Mdl.SrvConfig.Config = this.Msg.Arg;
                }
                // The result is read back from the service after the assignment, so the client
                // gets whatever the service now holds.
                this.Msg.Result = this.Mdl.SrvConfig.Config;
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn((this.GetType().Name + ": " + ex.Message));
            }
        }
    }
}
