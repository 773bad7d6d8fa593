/*
 * Reads the data stream configuration of a session and writes one back.
 */
using LorroRix.ObjectData;

namespace LorroRix.IDatabase.Repositories;

public interface IDataStreamConfigRepo
{
    DataStreamConfig GetDataStreamConfig(long sessionId);
    DataStreamConfig SetDataStreamConfig(DataStreamConfig conf);
}
