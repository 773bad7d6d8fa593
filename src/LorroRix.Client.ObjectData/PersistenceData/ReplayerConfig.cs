/*
 * Holds replay settings: a data stream type, two paths and two switches. It is marked serializable
 * so standard .NET serialization can write it.
 */
using LorroRix.StaticData;

namespace LorroRix.Client.ObjectData.PersistenceData;

[Serializable]
public class ReplayerConfig : ICloneable
{
    public EDataStream ReplayerTimingType { get; set; }
    public string ReplayerLogPath { get; set; }
    public bool ConvertPassingToCurrentTimeOfTheDay { get; set; }
    public bool IsReplayWithTimingServer { get; set; }
    public string ReplayerEntryPath { get; set; }

    #region ICloneable Members

    /// <summary>
    /// Copies all five properties into a new instance. The two paths are strings, so sharing them
    /// still leaves the clone independent.
    /// </summary>
    public object Clone()
    {
        return new ReplayerConfig()
        {
            ReplayerLogPath = ReplayerLogPath,
            ReplayerTimingType = ReplayerTimingType,
            ConvertPassingToCurrentTimeOfTheDay = ConvertPassingToCurrentTimeOfTheDay,
            IsReplayWithTimingServer = IsReplayWithTimingServer,
            ReplayerEntryPath = ReplayerEntryPath,
        };
    }

    #endregion
}
