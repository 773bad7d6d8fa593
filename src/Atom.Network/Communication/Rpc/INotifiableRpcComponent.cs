/*
 * Contract for a component with a Guid identity that receives messages asynchronously through
 * OnReceiveMessageAsync.
 */
using Atom.Network.Rpc;
using System;
using System.Threading.Tasks;

namespace Atom.Network.Communication.Rpc
{
    
    public interface INotifiableRpcComponent
    {
        Guid NotifiableComponentId { get; }
        Task OnReceiveMessageAsync(IMessage msg);
    }
}
