/*
 * Hands a data stream configuration from a server reply to the model's data stream service and
 * then announces OnGetDataStreamConfig. If the message or its result is null, neither step
 * happens. Exceptions are logged as warnings.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;


namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetDataStreamConfig : MvpServerResultTask<LorroRixClientModel, WcfMsgGetDataStreamConfig>
    {
        public SrtGetDataStreamConfig(WcfMsgGetDataStreamConfig msg) : base(msg) { }


        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null && Msg.Result != null)
                {
                    Mdl.SrvDataStream.SetDataStreamConfig(Msg.Result);
                    // The message payload is null, so listeners do not receive the configuration
                    // with it.
                    Mdl.SendMvpMsg("OnGetDataStreamConfig", null);
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + " : " + ex.Message);
            }

        }
    }
}
