/*
 * gRPC server manager that subscribes to the ApplicationClosing MVP message when it is
 * constructed. When that message arrives, it disposes the broadcaster service and then the message
 * handler. Other messages are ignored, and an exception during disposal is logged as a warning
 * instead of propagating.
 */
using Atom.Network.Grpc.Server;
using Atom.Network.Grpc.Server.Authentification;
using Atom.Network.Grpc.Server.Broadcast;
using Atom.Network.Rpc;
using System;

namespace LorroRix.ModelMetier.Service.Grpc
{
    public class GrpcLorroRixServerManager : GrpcServerManager
    {
        public GrpcLorroRixServerManager(IBroadcasterService<IMessage> broadcasterService, IAuthentService authentService, ServerMessageHandlerBase serverMessageHandler) : base(broadcasterService, authentService, serverMessageHandler)
        {
            SubscribeMvpMsg("ApplicationClosing", Atom.Mvp.MsgPriority.Normal);
        }

        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                switch (message)
                {
                    case "ApplicationClosing":
                        // The null-conditional calls skip either object when it is null; the
                        // broadcaster is disposed before the handler.
                        BroadcasterService?.Dispose();
                        MessageHandler?.Dispose();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("Error in method GrpcLorroRixServerManager.OnMvpMsgreceived. Message: " + ex.Message);
            }
        }
    }

}
