/*
 * Declares pause, start and stop requests for replaying compressed log data of a given stream
 * type.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceReplayerLogs
{
    void AskPauseReplay();
    void AskStartReplay(byte[] compressData, int dataStreamType, bool convertPassingToCurrentTimeOfTheDay, bool isReplayWithTimingServer);
    void AskStopReplay();
}
