/*
 * Disconnects the listed clients by revoking their tokens and dropping their broadcast
 * subscriptions, then returns the current client list.
 */
using System;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtDisconnectClients : Atom.Network.Rpc.MvpClientRequestTask<LorroRixModel, ObjectData.WcfMessages.WcfMsgDisconnectClients>
    {
        public CrtDisconnectClients(ObjectData.WcfMessages.WcfMsgDisconnectClients msg) : base(msg) { }

        protected override void ExecuteTask()
        {
            try
            {
                // Msg.Arg is itself the sequence of client ids; a null argument skips removal and
                // just returns the list.
                if (Msg.Arg != null)
                {
                    foreach (var clientId in Msg.Arg)
                    {
                        Mdl.GrpcServer.AuthentService.RemoveTokenByClientId(clientId);

                        Mdl.GrpcServer.BroadcasterService.UnsubscribeClient(clientId);
                    }
                }

                var result = new ObjectData.ClientInfoList();
                // The list is read after the removals, from GetClients with false, and each record
                // is wrapped as a LorroRixClientInfo.
                foreach (var info in Mdl.GrpcServer.AuthentService.GetClients(false))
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
