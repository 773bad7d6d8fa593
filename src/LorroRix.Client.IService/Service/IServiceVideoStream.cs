/*
 * Declares video stream requests for sequences, status, audio analysis and starting or stopping
 * all streams, plus lookups of sequences and media URLs.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceVideoStream
{
    string AnalyzeCheckStatus();
    void AskGetVideoStreamSequences(List<VideoStream> videoStreams, bool synchrone = false);
    void AskGetVideoStreamStatus(IEnumerable<Guid> streamIds, bool synchrone = false);
    void AskStartAudioStreamAnalysis(List<VideoStreamSequence> sequences, bool synchrone = false);
    /// <summary>
    /// This overload analyses one stream by id and returns a VideoStreamErrors value, whereas the
    /// list overload returns nothing.
    /// </summary>
    VideoStreamErrors AskStartAudioStreamAnalysis(Guid videoStreamId);
    void AskStartStopAllVideoStream(bool doStart, bool stopOnlyNotCurrent = false);
    IEnumerable<VideoStreamSequence> GetAllVideoStreamSequences();
    VideoStreamSequence GetCurrentVideoStreamSequence(Guid videoStreamId, DateTime dateTimeUtc, bool includeInfiniteEnd, DateTime minStartDate, DateTime maxStartDate);
    /// <summary>
    /// For a record id and a DateTime, returns a URL paired with a double time.
    /// </summary>
    Tuple<string, double> GetMediaRecordUrlAndTime(long recordId, DateTime time);
    string GetSequenceUrl(VideoStreamSequence sequence);
    bool IsVideoStreamRecordingAvailable { get; }
}
