/*
 * Replaces the connected-client list held by the model with the server's reply and broadcasts that
 * it changed. Exceptions are logged as warnings.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllConnectedClient : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllConnectedClient>
    {
        public SrtGetAllConnectedClient(WcfMsgGetAllConnectedClient msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    ClientInfoList result = Msg.Result;
                    // A null result is replaced with an empty list. The manager then receives an
                    // empty list instead of null, and the broadcast still happens, unlike handlers
                    // such as SrtGetAllCars that return early.
                    if (result == null)
                        result = new ClientInfoList();
                    Mdl.ConnectedClientMgr.SetValue(result);

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_CONNECTED_CLIENT_SET, null);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
