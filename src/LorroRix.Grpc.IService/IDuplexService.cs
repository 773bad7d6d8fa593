/*
 * Declares a code-first gRPC contract for a bidirectional stream in which the client sends
 * messages and receives messages back.
 */
using Atom.Network.Rpc;
using ProtoBuf.Grpc;
using System.Collections.Generic;
using System.ServiceModel;

namespace LorroRix.Grpc.IService
{
	[ServiceContract]
	public interface IDuplexService
	{
		[OperationContract]
		IAsyncEnumerable<IMessage> SubscribeAsync(IAsyncEnumerable<IMessage> args, CallContext context = default);

		[OperationContract]
		void UnsubscribeSync(CallContext context = default);

		/// <summary>
		/// This method has no OperationContract attribute, so it is not exposed as a remote gRPC
		/// operation.
		/// </summary>
		void SendToAllClient(IMessage msg);
	}
}
