/*
 * Declares a timing server bound to an ITimingClient, with an async Start that returns a string, a
 * Stop, and sending a message to one client.
 */
using System;
using System.Threading.Tasks;
using LorroRix.ObjectData.DataStream;

namespace LorroRix.IService.DataStream
{
    public interface ITimingServer
    {
        public ITimingClient TimingClient { get; }

        public bool IsStarted { get; }

        public Task<string> Start(IDataStreamConfig config);
        public bool Stop();

        public void SendMessage(Guid clientId, RawReplayerMessage message);
    }
}
