/*
 * Passes a server configuration reply to the model's config manager, together with a flag that is
 * true only when the connection's user level is Admin. A null message or result is ignored, and no
 * presenter message is sent here.
 */
using System;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;


namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetLorroRixConfig: MvpServerResultTask<LorroRixClientModel, WcfMsgGetLorroRixConfig>
    {
        public SrtGetLorroRixConfig(WcfMsgGetLorroRixConfig msg) : base(msg) { }


        public override void ExecuteTask()
        {
            try
            {
                if(Msg?.Result != null)
                    Mdl.ConfigServerManager.SetConfig(Msg.Result, Mdl.SrvWcfClient.UserLevel == MvpUserLevel.Admin);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + " : " + ex.Message);
            }

        }
    }
}
