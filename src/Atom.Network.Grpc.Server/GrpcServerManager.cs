/*
 * Exposes the broadcaster, authentication service and server message handler given at
 * construction, and pushes a message to all clients through that handler.
 */
using NLog;
using Atom.Mvp;
using Atom.Network.Communication.Rpc;
using Atom.Network.Grpc.Server.Broadcast;
using Atom.Network.Grpc.Server.Authentification;
using Atom.Network.Rpc;
using System;
using ProtoBuf;

namespace Atom.Network.Grpc.Server
{
    public class GrpcServerManager : MvpObject, IGrpcServerManager
    {

        #region Fields

        private readonly IBroadcasterService<IMessage> _broadcasterService;
        private readonly IAuthentService _authentService;
        private readonly ServerMessageHandlerBase _messageHandler;

        #endregion

        public GrpcServerManager(IBroadcasterService<IMessage> broadcasterService, IAuthentService authentService, ServerMessageHandlerBase serverMessageHandler)
        {
            _broadcasterService = broadcasterService;
            _authentService = authentService;
            _messageHandler = serverMessageHandler;
        }

        public IBroadcasterService<IMessage> BroadcasterService => _broadcasterService;

        public IAuthentService AuthentService => _authentService;

        public ServerMessageHandlerBase MessageHandler => _messageHandler;

        /// <exception cref="ArgumentException"></exception>
        public void SendToAllClient(IMessage msg)
        {
            // Only messages whose Propagation is All are accepted. They go to WorkCommandFinished
            // with a null second argument, and any other propagation type throws ArgumentException
            // before anything is sent.
            if (msg.Propagation == PropagationType.All)
            {
                _messageHandler.WorkCommandFinished(msg, null);
            }
            else { throw new ArgumentException("Unable to send to clients a message different of type WcfPropagationType.All"); }
        }

    }

}
