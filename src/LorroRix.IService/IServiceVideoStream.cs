/*
 * Runs a video stream server and the streams on it. The server can be started, stopped or
 * restarted, given streams can be started and stopped, and all streams can be stopped except a
 * listed few. Status, service info and recorded sequences can be queried. Playlists and file paths
 * are looked up by stream id and sequence id, and audio analysis runs over given sequences.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Atom.Mvp;
using LorroRix.ObjectData;
using LorroRix.StaticData;

namespace LorroRix.IService
{
    public interface IServiceVideoStream : Atom.Mvp.IService
    {
        bool IsServerStarted { get; }
        void StartServer();
        void StopServer();
        Task<string> RestartServer();
        bool Start(IEnumerable<VideoStream> videoStreams, out string err);
        bool Stop(IEnumerable<VideoStream> videoStreams, out string err);
        /// <summary>
        /// Stops every stream except those in exceptStreams.
        /// </summary>
        bool StopAll(IEnumerable<VideoStream> exceptStreams, out string err);
        Task<string> GetPlayList(Guid streamId, Guid sequenceId);
        string GetFilePath(Guid streamId, Guid sequenceId, string fileName);
        VideoStreamStatus GetGlobalStatus(IEnumerable<Guid> streamIds, out string err);
        IEnumerable<VideoStreamStatusInfo> GetStatusInfos(IEnumerable<Guid> streamIds, out string err);
        VideoStreamServiceInfo GetServiceInfo(out string err);
        List<VideoStreamSequence> GetSequences(IEnumerable<VideoStream> videoStreams, out string err);
        void StartAudioStreamAnalysis(IEnumerable<VideoStreamSequence> sequences, out string err);
    }
}
