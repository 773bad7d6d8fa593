/*
 * Server-side message handler that builds a client request task for each incoming message and,
 * once it completes, sends the message back out through the broadcaster service. Client info is
 * looked up in the broadcaster's subscriptions by client id. Synchronous completions go either to
 * the sender alone or to every subscriber. Asynchronous completions follow the message's
 * propagation type, and None sends nothing. Each broadcast is started on the thread pool and never
 * awaited, so the completion callbacks return before delivery finishes.
 */
using Atom.Network;
using Atom.Network.Grpc.Server.Broadcast;
using Atom.Network.Rpc;
using System;
using System.Threading.Tasks;

namespace LorroRix.ModelMetier.Service.Grpc
{
    public class ServerMessageHandler : ServerMessageHandlerBase
    {
        private readonly IBroadcasterService<IMessage> _broadCastService;

        public ServerMessageHandler(IBroadcasterService<IMessage> broadCastService) : base(true)
        {
            _broadCastService = broadCastService;
        }

        protected override ClientInfo GetInfoClient(ClientCredentials client)
        {
            if (client is null) return null;
            // Returns null when the client id has no broadcast subscription.
            BroadcastClientInfo<IMessage> clientSubscribe = _broadCastService.GetInfoClient(client.IdClient);
            return clientSubscribe?.ClientInfo;
        }

        protected override IClientRequestTask CreateTask(IMessage msg)
        {
            return RmMessageHelper.GetTask(msg);
        }

        protected override void ReceiveMessageSyncCompleted(IMessage msg, ClientInfo clientInfo)
        {
            // In the synchronous path only OnlyMe is singled out; every other propagation value,
            // including None, falls through to a broadcast to all subscribers.
            if (msg.Propagation == PropagationType.OnlyMe)
            {
                _ = Task.Run(async () =>
                {
                    // OnlyThisClient limits delivery to the id of the client that sent the
                    // message.
                    await _broadCastService.BroadcastMessageAsync(new BroadcastMessage<IMessage>(msg, new BroadcastOptions { OnlyThisClient = clientInfo.IdClient }));
                });
                return;
            }
            _ = Task.Run(async () =>
            {
                await _broadCastService.BroadcastMessageAsync(new BroadcastMessage<IMessage>(msg, default));
            });
        }

        protected override void ReceiveMessageASyncCompleted(IMessage msg, ClientInfo clientInfo)
        {
            switch (msg.Propagation)
            {
                case PropagationType.OnlyMe:
                    // Without client info there is no id to target, so the OnlyMe message is
                    // dropped.
                    if (clientInfo != null)
                    {
                        _ = Task.Run(async () =>
                        {
                            await _broadCastService.BroadcastMessageAsync(new BroadcastMessage<IMessage>(msg, new BroadcastOptions { OnlyThisClient = clientInfo.IdClient }));
                        });
                    }
                    break;
                case PropagationType.All:
                    _ = Task.Run(async () =>
                    {
                        await _broadCastService.BroadcastMessageAsync(new BroadcastMessage<IMessage>(msg, default));
                    });
                    break;
                case PropagationType.None:
                    break;
                default:
                    // Any propagation value other than OnlyMe, All or None throws.
                    throw new ArgumentOutOfRangeException(nameof(msg), "Propagation Type invalid.");
            }
        }
    }

}
