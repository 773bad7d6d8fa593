using Atom.Core;
using ProtoBuf.Grpc;
using LorroRix.Grpc.IService;

namespace LorroRix.ModelMetier.Service.Grpc
{
    public class ServiceServerInfo : IServerInfoService
    {
        public GetServerVersionResult GetServerVersion(CallContext context = default)
        {
            GetServerVersionResult result = new(AtomAssemblyInfo.AssemblyVersion);
            return result;
        }
    }
}
