/*
 * Serves a raw log through a timing server. The server is started and stopped, and replay is
 * paused or played at a given race time; each call returns a ReplayerLogsStatus with an error
 * message. As an ITimingClient it also receives client requests and new clients.
 */
using System;
using Atom.Mvp;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData;
using LorroRix.StaticData;

namespace LorroRix.IService
{
    public interface IServiceReplayerLogsWithTimingServer : Atom.Mvp.IService, ITimingClient
    {
        public long ReplayerCurrentSessionId { get; }
        public ReplayerLogsStatus ReplayerCurrentStatus { get; }
        public ReplayerLogsStatus StartServer(byte[] rawData, int streamType, long sessionId, Guid instanceId, out string err);
        public ReplayerLogsStatus StopServer(out string err);
        public ReplayerLogsStatus PauseReplayer(double racetime, out string err);
        public ReplayerLogsStatus PlayReplayer(double racetime, out string err);
    }
}
