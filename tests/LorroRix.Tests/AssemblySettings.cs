// The parts keep static state (message manager, kernel, engine logs): test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LorroRix.Tests
{
    internal static class TestPorts
    {
        /// <summary>A port on 127.0.0.1 that is free at the time of the call.</summary>
        internal static int Free()
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
