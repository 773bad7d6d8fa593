using Atom.Network.Grpc.Client;
using Atom.Network.Rpc;
using Grpc.Core;
using LorroRix.Grpc.IService;
using LorroRix.IService;
using LorroRix.ObjectData;
using ProtoBuf.Grpc;
using System.Collections.Generic;

namespace LorroRix.Client.ModelMetier.Service.Grpc
{
    /// <summary>
    /// Gére l'objet client duplex gRpc.
    /// </summary>
    /// <seealso cref="Atom.Network.Grpc.Client.GrpcClientDuplexBase" />
    public class LorroRixClientDuplex : GrpcClientDuplexBase<IDuplexService, IMessage, IMessage>
    {
        private ClientMessageHandlerBase clientMessageHandler = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="LorroRixClientDuplex"/> class.
        /// </summary>
        /// <param name="grpcClient">The grpc client.</param>
        /// <param name="clientMessageHandler">The client message handler.</param>
        public LorroRixClientDuplex(IDuplexService grpcClient, ClientMessageHandlerBase clientMessageHandler)
            : base(grpcClient)
        {
            // The handler is not null-checked here; a null one only fails when the first response
            // arrives.
            this.clientMessageHandler = clientMessageHandler;
        }

        /// <summary>
        /// Mise à jour des statistiques coté serveur.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="token">The token.</param>
        protected override void HandleResponses(IMessage result, System.Threading.CancellationToken token)
        {
            // Responses are only queued here, so the streaming loop never waits on message
            // processing; the handler turns each one into a task later.
            this.clientMessageHandler.EnqueueMessage(result);
        }

        /// <summary>
        /// Support de la demande de souscription.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        /// <param name="callOptions">The call options.</param>
        /// <returns>IAsyncEnumerable&lt;IMessage&gt;.</returns>
        protected override IAsyncEnumerable<IMessage> Subscribe(IAsyncEnumerable<IMessage> msg, CallOptions callOptions)
        {
            // The outgoing message stream and call options are passed through unchanged to the
            // duplex service.
            return this.Client.SubscribeAsync(msg, callOptions);
        }
    }
}
