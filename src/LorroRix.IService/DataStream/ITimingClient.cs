/*
 * Receives timing server client requests and new-client notices, with an AutoResetEvent that
 * signals server readiness.
 */
using System;
using System.Threading;

namespace LorroRix.IService.DataStream
{
    public interface ITimingClient
    {
        public AutoResetEvent TimingServerReady { get; }

        public void ReceiveClientRequest(Guid clientId, string message);

        public void WelcomeClient(Guid clientId);
    }
}
