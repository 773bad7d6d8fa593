/*
 * Declares the current context: settable event and session ids, and get-only status of the data
 * stream, replayer and video stream. It loads config, event, session or server data, and
 * ResetContext's cacheOnly defaults to false.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceContextSelector
{
    long CurrentDataStreamSessionId { get; }
    DataStreamStatus CurrentDataStreamStatus { get; }
    long CurrentEventId { get; set; }
    string CurrentMediaProgress { get; }
    long CurrentReplayerSessionId { get; }
    ReplayerLogsStatus CurrentReplayerStatus { get; }
    long CurrentSessionId { get; set; }
    string CurrentVideoStreamDriveInfo { get; }
    int CurrentVideoStreamRecordingCount { get; }
    VideoStreamStatus CurrentVideoStreamStatus { get; }
    bool IsReplayWithTimingServer { get; }
    bool IsVideoStreamServiceAvailable { get; }
    void LoadContextFromConfig();
    void LoadCurrentEventData();
    void LoadCurrentSessionData();
    void LoadDataFromServer();
    void ResetContext(bool cacheOnly = false);
    void SetCurrentFollowingSession(long currentServerEventId, long currentServerSessionId);
}
