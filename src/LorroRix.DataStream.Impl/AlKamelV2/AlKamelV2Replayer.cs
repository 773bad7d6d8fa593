using System;
using System.Collections.Generic;
using Atom.Core;
using LorroRix.IService;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.Types;

namespace LorroRix.DataStream.Impl.AlKamelV2;

/// <summary>
/// Replays a recorded AlKamelV2 log through the conversions of AlKamelV2Base, without a timing
/// server: the logged lines are loaded into a flat list and handed back one by one.
/// </summary>
public class AlKamelV2Replayer : AlKamelV2Base, IReplayer
{
    private List<RawReplayerMessage> _rawMessagesToReplay;

    public AlKamelV2Replayer(IDataStreamConfig config, Event ev, Session session, RaceItem raceStart, bool convertPassingTimeToTimeOfTheDay, ILorroRixModel mdl, Guid instanceId)
        : base(config, ev, session, raceStart, convertPassingTimeToTimeOfTheDay, instanceId, mdl)
    {
        var cfg = mdl.ConfigMng.GetValue();
        SessionAutoFilter = cfg?.AutoSessionFilter;
        IsSessionAutoEnabled = cfg?.AutoSessionEnabled ?? false;
    }

    public IEnumerable<RawReplayerMessage> RawMessagesToReplay => _rawMessagesToReplay;

    /// <summary>
    /// Must run before replaying: it gives the fifos and a fresh hold store for messages of cars
    /// not known yet.
    /// </summary>
    public void InitializeReplay(FifoDataStream fifos)
    {
        _fifos = fifos;
        _fifos.MapsChanged += MapsChanged;
        _tempFifo = new AlKamelV2TemporyFifo();
    }

    public bool PrepareDataToReplay(byte[] rawData, out string err)
    {
        _rawMessagesToReplay = AlKamelV2Helper.LoadLogsToReplay(rawData, out err);
        return !_rawMessagesToReplay.IsNullOrEmpty();
    }

    /// <summary>Replayed lines are not logged again.</summary>
    protected override void LogMessage(DateTime receiveDateTime, string msg)
    {
    }

    /// <summary>There is no connection to keep alive.</summary>
    protected override void SetPingInterval(int value)
    {
    }

    protected override void OnCxStatusChanged(DataStreamStatusEventArgs args)
    {
    }
}
