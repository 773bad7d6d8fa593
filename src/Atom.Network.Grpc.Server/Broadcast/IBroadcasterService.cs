/*
 * Contract for broadcasting messages of type M to subscribed clients keyed by Guid, with settings
 * for raw messages, parallelism and message measurement; disposable.
 */
namespace Atom.Network.Grpc.Server.Broadcast;

public interface IBroadcasterService<M> : IDisposable
{
    bool UseRawMessages { get; set; }
    int MaxDegreeOfParallelism { get; set; }
    bool EnableMsgMeasure { get; set; }
    public Task BroadcastMessageAsync(BroadcastMessage<M> msg);
    public void SubscribeClient(BroadcastClientInfo<M> clientInfo);
    public void UnsubscribeClient(Guid clientId);
    void UnsubscribeAllClient();
    BroadcastClientInfo<M>? GetInfoClient(Guid clientId);
}
