using LorroRix.Client.IService.DataManager;
using Atom.Mvp;
using LorroRix.Client.IService.Service;
using LorroRix.StaticData;
using System.Diagnostics.CodeAnalysis;
using Atom.Core;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.Service;

/// <summary>
/// Client-side service that mirrors the data-stream configuration snapshot
/// the server publishes per session, and asks the server to change, start or stop it.
/// </summary>
public class ServiceDataStream : Service<LorroRixClientModel>, IServiceDataStream
{
    public IDataStreamConfigManager DataStreamConfigManager
        => Mdl.DataStreamConfigManager;

    private IDataStreamConfig? _currentDeserializedDataStreamConfig;

    /// <summary>
    /// Deserialised configuration of the currently-selected session.
    /// </summary>
    public IDataStreamConfig? CurrentDeserializedDataStreamConfig
        => _currentDeserializedDataStreamConfig;

    private void SetCurrentDeserializedDataStreamConfig(IDataStreamConfig? config)
        => _currentDeserializedDataStreamConfig = config;

    public IEnumerable<PairStringKey<EDataStream>> AvailableDataStreams
    {
        get
        {
            List<PairStringKey<EDataStream>> all = EnumTools.EnumToList<EDataStream>();
            List<PairStringKey<EDataStream>> filtered = [];

            // Base is left out of the list so only concrete stream types can be offered for
            // selection.
            foreach (PairStringKey<EDataStream> pair in all)
            {
                // Exclude the base stream type.
                if (pair.Key != EDataStream.Not_Defined)
                {
                    filtered.Add(pair);
                }
            }

            return filtered;
        }
    }

    /// <summary>
    /// Returns the cached configuration; otherwise asks the server for it and returns <c>null</c>.
    /// </summary>
    public DataStreamConfig GetOrAskGetDataStreamConfig(long sessionId)
    {
        // Session ids of zero or below are treated as no session, and nothing is requested.
        if (sessionId <= 0)
        {
            return null!;
        }

        try
        {
            // Only the locally cached configuration is checked; a cache miss triggers a request
            // whose reply is expected to arrive later through SetDataStreamConfig.
            DataStreamConfig config = DataStreamConfigManager.GetDataStreamConfig(sessionId);
            if (config is not null)
            {
                return config;
            }

            // Every call that misses the cache sends another request, so a caller polling before
            // the reply arrives will send several.
            Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgGetDataStreamConfig(sessionId));
            return null!;
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn(ex);
            return null!;
        }
    }

    public void AskSetDataStreamConfig([AllowNull] DataStreamConfig conf)
    {
        if (conf == null)
        {
            return;
        }

        try
        {
            // The instance id goes with the request so the sending client can be identified.
            Mdl.SrvWcfClient.SendWcfMsg(
                new WcfMsgSetDataStreamConfig(
                    new WcfMsgSetDataStreamConfig.Arguments(conf, Mdl.InstanceID)));
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn(ex);
        }
    }

    public DataStreamConfig GetDataStreamConfig(long sessionId)
        => DataStreamConfigManager.GetDataStreamConfig(sessionId);

    /// <summary>
    /// Caches the configuration and refreshes the deserialised view
    /// when the snapshot belongs to the currently-selected session.
    /// </summary>
    public void SetDataStreamConfig(DataStreamConfig config)
    {
        DataStreamConfigManager.SetDataStreamConfig(config);

        // The cache is updated for every session, but the deserialised view is replaced only for
        // the selected session; configs for other sessions leave it unchanged.
        if (Mdl.SrvContextSelector.CurrentSessionId == config.SessionId)
        {
            // If deserialisation yields something that is not an IDataStreamConfig, the cast gives
            // null and the current view is cleared.
            SetCurrentDeserializedDataStreamConfig(
                DataStreamConfigFactory.DeserializeConfig(
                    config.Config,
                    (EDataStream)config.EDataStreamType) as IDataStreamConfig);
        }
    }

    /// <summary>
    /// Asks the server to start or stop the data-stream listener for the session.
    /// </summary>
    public void AskStartStopDataStream(bool doStart)
    {
        try
        {
            // Start uses the selected session, while stop uses the session the stream is actually
            // running on, which can differ from the selected one.
            long sessionId = doStart
                ? Mdl.SrvContextSelector.CurrentSessionId
                : Mdl.SrvContextSelector.CurrentDataStreamSessionId;

            // When the relevant session id is zero or below, no message is sent and the call does
            // nothing.
            if (sessionId > 0)
            {
                Mdl.SrvWcfClient.SendWcfMsg(
                    new WcfMsgStartStopDataStream(
                        new WcfMsgStartStopDataStream.Arguments(sessionId, Mdl.InstanceID, doStart)));
            }
        }
        catch (Exception ex)
        {
            Mdl.Logger.Warn(ex);
        }
    }

    /// <summary>
    /// Asks the server for the GPS positions of the current session's laps not loaded yet, for
    /// drawing the cars' lines on the track.
    /// </summary>
    public void AskCarGpsCoordinates(long trackId)
    {
        var lapIds = Mdl.SrvTimes.GetAllLapTimesBySession(Mdl.SrvContextSelector.CurrentSessionId, false)?
            .Where(l => !Mdl.GpsInfoManager.HasValue(l.Id)).Select(l => l.Id).ToList();
        if (!lapIds.IsNullOrEmpty())
            Mdl.SrvGps.AskAllGpsInfos(lapIds);
    }
}
