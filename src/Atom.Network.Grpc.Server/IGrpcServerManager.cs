/*
 * Service contract that exposes the gRPC server's logger, broadcaster, authentication service and
 * message handler, and sends a message to all clients.
 */
using Atom.Mvp;
using Atom.Network.Grpc.Server.Authentification;
using Atom.Network.Grpc.Server.Broadcast;
using Atom.Network.Rpc;
using NLog;

namespace Atom.Network.Grpc.Server;

public interface IGrpcServerManager : IService
{
    Logger Logger { get; }
    IBroadcasterService<IMessage> BroadcasterService { get; }
    IAuthentService AuthentService { get; }
    ServerMessageHandlerBase MessageHandler { get; }
    void SendToAllClient(IMessage msg);
}
