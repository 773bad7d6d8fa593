/*
 * Stores a data-stream configuration sent by a client. The model's data-stream service saves it,
 * and the message result carries the saved config, the request's instance id and any error text.
 * If an exception is thrown, it is logged as a warning and this task sets no result.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtSetDataStreamConfig : MvpClientRequestTask<LorroRixModel, WcfMsgSetDataStreamConfig>
    {
        public CrtSetDataStreamConfig(WcfMsgSetDataStreamConfig msg) : base(msg)
        {

        }

        protected override void ExecuteTask()
        {
            try
            {
                DataStreamConfig dataStreamConfig = null;
                string error = null;
                // A null config skips the service call, so the result carries a null config and a
                // null error.
                if (this.Msg.Arg.Config != null)
                {
                    dataStreamConfig = this.Mdl.SrvDataStream.SetDataStreamConfig(this.Msg.Arg.Config, out error);
                }
                this.Msg.Result = new WcfMsgSetDataStreamConfig.Results(dataStreamConfig, this.Msg.Arg.InstanceId, error);
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(this.GetType().Name + ": " + ex.Message);
            }
        }
    }
}
