/*
 * Answers version queries from gRPC clients with AtomAssemblyInfo.AssemblyVersion.
 */
using Atom.Core;
using ProtoBuf.Grpc;
using LorroRix.Grpc.IService;

namespace LorroRix.ModelMetier.Service.Grpc
{
    public class ServiceServerInfo : IServerInfoService
    {
        public GetServerVersionResult GetServerVersion(CallContext context = default)
        {
            return new(AtomAssemblyInfo.AssemblyVersion);
        }
    }
}
