/*
 * Declares DataStreamConfig storage per long session id, with a per-session IsAbsoluteLoopTime
 * flag and Clear.
 */
namespace LorroRix.Client.IService.DataManager;

public interface IDataStreamConfigManager
{
    void Clear();
    void DeleteDataStreamConfig(long sessionId);
    DataStreamConfig GetDataStreamConfig(long sessionId);
    bool IsAbsoluteLoopTime(long sessionId);
    void SetDataStreamConfig(DataStreamConfig config);
}
