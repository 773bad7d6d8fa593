using Atom.Mvp;
using LorroRix.Client.IService.DataManager;
using LorroRix.ObjectData;
using LorroRix.StaticData;

namespace LorroRix.Client.ModelMetier.DataManager;

/// <summary>
/// Data stream configurations, one per session, keyed by session id.
/// </summary>
public sealed class DataStreamConfigManager : DataManagerConcurrentDictionnaryReadOnly<long, DataStreamConfig>, IDataStreamConfigManager
{
    public DataStreamConfig GetDataStreamConfig(long sessionId) => GetValue(sessionId);

    public void SetDataStreamConfig(DataStreamConfig config)
    {
        if (config == null) return;
        AddValue(config.SessionId, config);
    }

    public void DeleteDataStreamConfig(long sessionId) => DeleteValue(sessionId);

    /// <summary>
    /// The Al Kamel stream gives loop times accumulated from the lap start (AccumTime); the
    /// loop splits are then computed on the client.
    /// </summary>
    public bool IsAbsoluteLoopTime(long sessionId) => GetValue(sessionId)?.EDataStreamType == (int)EDataStream.AlKamelV2;
}
