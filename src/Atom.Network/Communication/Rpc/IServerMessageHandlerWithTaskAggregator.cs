/*
 * Exposes a handler's task aggregator; ServiceFailRetry casts to this to reschedule failed
 * actions.
 */
using Atom.Network.Rpc;

namespace Atom.Network.Communication.Rpc
{
    public interface IServerMessageHandlerWithTaskAggregator
    {
        TaskAggregatorServerMsgHandler TaskAggregator { get; }
    }
}
