/*
 * Replaces the client model's connected-client list with the one returned by the server after a
 * disconnect request. It then signals the end of the request with a null payload.
 */
using System;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtDisconnectClients : MvpServerResultTask<LorroRixClientModel, WcfMsgDisconnectClients>
    {
        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    ClientInfoList ci = Msg.Result;
                    // A null result becomes an empty list, so SetValue always receives a non-null
                    // ClientInfoList.
                    if (ci == null)
                    {
                        ci = new ClientInfoList();
                    }
                    Mdl.ConnectedClientMgr.SetValue(ci);
                    Mdl.SendMvpMsg(LorroRixClientModel.EndOfDisconnectClients, null!);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn($"{GetType().Name}: " + e.Message);
            }
        }

        public SrtDisconnectClients(WcfMsgDisconnectClients msg) : base(msg)
        {
        }
    }
}
