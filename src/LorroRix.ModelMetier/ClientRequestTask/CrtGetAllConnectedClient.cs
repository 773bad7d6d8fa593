/*
 * Reads client records from the gRPC server's authentication service and returns them as a
 * ClientInfoList in the message result.
 */
using LorroRix.ObjectData.WcfMessages;
using System;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    /// <summary>
    /// Lists connected clients, wrapping each server record as a LorroRixClientInfo.
    /// </summary>
    public class CrtGetAllConnectedClient : Atom.Network.Rpc.MvpClientRequestTask<LorroRixModel, WcfMsgGetAllConnectedClient>
    {
        public CrtGetAllConnectedClient(WcfMsgGetAllConnectedClient msg)
              : base(msg)
        {
        }

        protected override void ExecuteTask()
        {
            try
            {
                var result = new ObjectData.ClientInfoList();
                // GetClients is called with true here, while the disconnect request calls it with
                // false; what the flag selects is decided in the service.
                foreach (var info in Mdl.GrpcServer.AuthentService.GetClients(true))
                {
                    result.Add(new ObjectData.LorroRixClientInfo(info));
                }

                Msg.Result = result;
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn($"{GetType().Name}: {ex.Message}");
            }
        }
    }
}
