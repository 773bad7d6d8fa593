/*
 * Replays a raw log for a session and reports its ReplayerLogsStatus on start, stop and pause.
 * Start takes the log bytes, a stream type as int, and a flag that converts passing times to time
 * of day. It also takes auto-session settings and car pushes, like the live stream service.
 */
using System;
using Atom.Mvp;
using LorroRix.ObjectData;
using LorroRix.StaticData;

namespace LorroRix.IService
{
    public interface IServiceReplayerLogs : Atom.Mvp.IService, IServiceAutoSession, IServiceDataStreamBase
    {
        public long ReplayerCurrentSessionId { get; }
        public ReplayerLogsStatus ReplayerCurrentStatus { get; }
        public ReplayerLogsStatus StartReplayer(byte[] rawData, int streamType, long sessionId, bool convertPassingToCurrentTimeOfTheDay, Guid instanceId, out string err);
        public ReplayerLogsStatus StopReplayer(out string err);
        public ReplayerLogsStatus PauseReplayer(out string err);
    }
}
