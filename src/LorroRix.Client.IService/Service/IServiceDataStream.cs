/*
 * Declares the data stream service: getting and setting the config, starting or stopping the
 * stream, asking for car GPS coordinates by track id, and listing the available streams.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceDataStream
{
    void AskCarGpsCoordinates(long trackId);
    void AskSetDataStreamConfig(DataStreamConfig? conf);
    void AskStartStopDataStream(bool doStart);
    IEnumerable<PairStringKey<EDataStream>> AvailableDataStreams { get; }
    IDataStreamConfig? CurrentDeserializedDataStreamConfig { get; }
    DataStreamConfig GetDataStreamConfig(long sessionId);
    void SetDataStreamConfig(DataStreamConfig config);
}
