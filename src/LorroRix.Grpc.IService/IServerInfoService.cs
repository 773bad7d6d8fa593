/*
 * Declares a code-first gRPC contract whose single operation returns the server version.
 */
using ProtoBuf.Grpc;
using System.ServiceModel;

namespace LorroRix.Grpc.IService
{
	[ServiceContract]
	public  interface IServerInfoService
	{
		[OperationContract]
		GetServerVersionResult GetServerVersion(CallContext context = default);

	}
}
