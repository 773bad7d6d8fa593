/*
 * Declares a VideoStreamSequence store keyed by string rather than long, with list and set.
 */
namespace LorroRix.Client.IService.DataManager;

public interface IVideoStreamSequenceManager : IReadOnlyDataManager<string, VideoStreamSequence>
{
    IEnumerable<VideoStreamSequence> GetAllVideoStreamSequences();
    void SetVideoStreamSequence(VideoStreamSequence item);
}
