/*
 * Starts an RPC server from a given configuration and stops it.
 */
using Atom.Mvp;
using Atom.Network.Communication.Rpc;

namespace LorroRix.IService
{
    public interface IServiceHostRpcServer : Atom.Mvp.IService
    {
        public void StartRpcServer(IRpcServerConfiguration rpcServerConfig);
        public void StopRpcServer();
    }
}
