/*
 * Contract for server-side result work with separate execute and finalize steps.
 */
namespace Atom.Network.Rpc
{
    
    
    public interface IServerResultTask
    {
        void ExecuteTask();
        void FinalizeTask();
    }
}
