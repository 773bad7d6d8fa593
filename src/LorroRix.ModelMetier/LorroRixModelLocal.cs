/*
 * A model variant that marks itself local, so Init connects to the database and uses the local RPC
 * host.
 */
namespace LorroRix.ModelMetier
{
    using Atom.Network.Grpc.Server;

    using LorroRix.IDatabase;
    using LorroRix.IService;

    public class LorroRixModelLocal : LorroRixModel
    {
        public LorroRixModelLocal(IGrpcServerManager grpcServer, IDbManager dbManager) : base(grpcServer, dbManager)
        {
            _isLocal = true;
        }
    }
}
