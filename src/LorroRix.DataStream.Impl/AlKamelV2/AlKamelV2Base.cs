/*
 * Turns messages from a live timing feed into the program's race records. HandleMessage takes each
 * raw line under a lock, logs it and splits it into a code and a body. OnReceiveMessage then
 * routes the LOGIN, JSON, ERROR and ACK codes, and ParseJson calls one handler for each known JSON
 * path found in a body. Handlers convert feed times with ConvertPassing and ComputeRaceTime, find
 * cars in _fifos.MapCars, and queue laps, sectors, pits, speeds, GPS, flags and messages on
 * _fifos. Records for cars not yet known are held in _tempFifo, and MapsChanged replays them once
 * the car is added. Lap records must arrive before the sector, pit, GPS, loop and X2 records whose
 * lap is looked up by time.
 */
using LorroRix.DataStream.Impl.AlKamelV2.DataModel;
using LorroRix.IService;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;
using NLog;
using Atom.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.DataStream.Impl.AlKamelV2;

/// <summary>
/// Derived classes provide the connection. They implement LogMessage, SetPingInterval and
/// OnCxStatusChanged and pass each raw line to HandleMessage. _fifos and _tempFifo are never
/// assigned in this class, so a derived class must set them before any message is handled. Every
/// handler reads _fifos.MapCars to find a car, and most of them write to _tempFifo when the car is
/// missing. The session is fixed at construction, and per-car lap, X2 and driver state builds up
/// across all messages of that session.
/// </summary>
public abstract class AlKamelV2Base : IAutoSessionSupported
{
    /// <summary>
    /// Set once by the constructor and never replaced. Its Id is written as SessionId on every lap,
    /// sector, pit, speed, GPS, flag and message record built here.
    /// </summary>
    public Session LorroRixSession { get { return _lorroRixSession; } }

    public Event LorroRixEvent { get { return _lorroRixEvent; } }

    /// <summary>
    /// Holds the race start item. When a start is passed to the constructor, each session info
    /// takes its PassingTime as the session date. When none is given, HandleSessionStatus creates
    /// one from the first running status with a mapped flag and a positive start time. From then
    /// on, status messages are read as flag and running-state changes.
    /// </summary>
    public RaceItem LorroRixRaceStart { get; set; }

    /// <summary>
    /// Every handler except session info checks this first. All timing data that comes before the
    /// first stored session info is dropped and is not held. A session change flagged for auto
    /// switching does not replace the stored info, so this stays true across that change.
    /// </summary>
    public bool HasSession
    {
        get { return _sessionInfo != null; }
    }

    public IDataStreamConfig Config { get; set; }

    /// <summary>
    /// Read-only copy of the constructor flag. When it is false, ConvertPassing returns feed times
    /// unchanged and no offset is ever computed.
    /// </summary>
    public bool ConvertPassingTimeToTimeOfTheDay  
    { 
        get {  return _convertPassingTimeToTimeOfTheDay; }
    }

    /// <summary>
    /// Always true, so the auto switch in HandleSessionInfo depends only on IsSessionAutoEnabled
    /// and SessionAutoFilter.
    /// </summary>
    public bool IsSessionAutoSupported
    {
        get { return true; }
    }

    public bool IsSessionAutoEnabled { get; set; }

    /// <summary>
    /// Compared as a substring of the new session's championship name, ignoring case in the current
    /// culture. A null or blank filter accepts any new session.
    /// </summary>
    public string SessionAutoFilter { get; set; }

    public Guid InstanceId
    {
        get { return _instanceId; }
    }

    /// <summary>
    /// Used for two service calls: reading and saving the event track in HandleSessionTrackInfo,
    /// and reading a stored lap in ConvertToUpdateDriver.
    /// </summary>
    protected readonly ILorroRixModel _mdl;

    protected NLog.ILogger _internalLogger;

    protected FifoDataStream _fifos;

    protected AlKamelV2TemporyFifo _tempFifo;

    protected AlKamelV2MappingTables _mappingTables;

    protected volatile bool _stopping;

    /// <summary>
    /// Set by ERROR messages and by a missing or unreadable session info, with _errorMsg holding
    /// the text. HandleMessage clears both before each message, so they describe only the last
    /// message handled.
    /// </summary>
    protected bool _hasError;

    protected string _errorMsg;

    /// <summary>
    /// Passed unchanged in the status event that is raised when a new session id ends streaming.
    /// </summary>
    protected volatile DataStreamStatus _status;

    protected abstract void LogMessage(DateTime receiveDateTime, string msg);

    protected abstract void SetPingInterval(int value);

    protected abstract void OnCxStatusChanged(DataStreamStatusEventArgs args);

    /// <summary>
    /// Starts at construction time and is refreshed with the local UTC clock by each ACK message.
    /// </summary>
    protected DateTime _lastPingReceived = DateTime.UtcNow;

    /// <summary>
    /// True only when the config is an AlKamelV2Config. When it is false, rgps sections are
    /// accepted and ignored.
    /// </summary>
    private readonly bool _useRealGps;

    /// <summary>
    /// Per-car lookup from a converted passing time to a lap number. Analysis and live laps fill it
    /// with lap-end passings. Pits without a lap, sectors, sections, top speeds, telemetry, loops
    /// and X2 passings read their lap from it and are dropped when it gives 0 or less.
    /// </summary>
    private readonly LapNumberFinder _lapNumberFinderByPassingTime = new LapNumberFinder();

    /// <summary>
    /// The same kind of lookup, keyed by the local receive time in Unix milliseconds. GPS positions
    /// carry no feed time, so GPS is the only reader of this one.
    /// </summary>
    private readonly LapNumberFinder _lapNumberFinderByReceivedTimeUtc = new LapNumberFinder();

    /// <summary>
    /// Keeps the last lap-line passing of each car. The X2 chain reads it as the start point of its
    /// first interval.
    /// </summary>
    private readonly LastLapTimeSaver _lastLapTimeSaver = new LastLapTimeSaver();

    /// <summary>
    /// Keeps the X2 loop passings of each car by time type within the current lap. Analysis and
    /// live laps clear it for a new lap, and HandleX2SpeedAndAcc both saves to it and reads from
    /// it.
    /// </summary>
    private readonly LastX2TimeSaver _lastX2TimeSaver = new LastX2TimeSaver();

    /// <summary>
    /// Car id to a map from time type to the lap number of the last live sector stored for that
    /// type. ConvertTimingLiveEventsSector creates a car's inner map the first time that car gets a
    /// mapped sector.
    /// </summary>
    private readonly Dictionary<long, Dictionary<TimeType, int>> _lastInterLaps = new();

    /// <summary>
    /// Feed power mode value to the time type stored for it. It is filled only from an
    /// AlKamelV2Config, so with any other config every telemetry event is dropped.
    /// </summary>
    private readonly Dictionary<int, TimeType> _powerModesMap = new();

    private readonly object _handleMessageSyncLock = new();

    /// <summary>
    /// Car numbers whose first analysis-lap batch has been converted. Loop sectors and extra
    /// sections inside analysis laps are read only while a car is not yet in this set.
    /// </summary>
    private readonly HashSet<string> _firstAnalysisLapHandledByParticipant = new();

    /// <summary>
    /// The stored session info. It is null until the first valid session info, which keeps
    /// HasSession false. Its Date is the reference for all race times, and it moves to the race
    /// start when one is detected.
    /// </summary>
    private TimingSessionInfo _sessionInfo;

    /// <summary>
    /// Last running state seen in a status message, false at start. A status message after the race
    /// start raises a race message only when its running state differs from this value.
    /// </summary>
    private bool _isSessionRunning;

    private Session _lorroRixSession;

    private Event _lorroRixEvent;

    /// <summary>
    /// Maps a JSON path to its handler. ParseJson looks up each path in every JSON message, so a
    /// new feed section needs one entry added in the constructor.
    /// </summary>
    private Dictionary<string, Action<DateTime, JToken>> _jsonConvertToModel;

    private bool _convertPassingTimeToTimeOfTheDay;

    /// <summary>
    /// Milliseconds added to every feed time while conversion is on. Zero means no offset has been
    /// memorized yet, and each call then computes its own.
    /// </summary>
    private long _passingTimeToTimeOfTheDayOffset;

    private Guid _instanceId;

    /// <summary>
    /// Car number of an extra safety car added with each session info. It stays null when the
    /// config is not an AlKamelV2Config.
    /// </summary>
    private string _genericSafetyCarName;

    /// <summary>
    /// Stores the event, session and race start, reads power modes, GPS use and the safety car name
    /// from an AlKamelV2Config, and registers one handler per feed JSON path. The mapping tables
    /// start empty. They gain sector, loop and section types only when track info arrives, and
    /// driver names only when entries arrive.
    /// </summary>
    protected AlKamelV2Base(IDataStreamConfig config, Event ev, Session session, RaceItem raceStart, bool convertPassingTimeToTimeOfTheDay, Guid instanceId, LorroRix.IService.ILorroRixModel mdl)
    {
        _mdl = mdl;
        _instanceId = instanceId;

        // Config can be replaced later through its setter, but power modes, GPS use and the safety
        // car name are read from this constructor argument only.
        Config = config;

        // With any other config type the cast gives null. Real GPS then stays off, no power mode
        // is mapped and no generic safety car is added.
        AlKamelV2Config alKamelCfg = config as AlKamelV2Config;
        if (alKamelCfg != null)
        {
            _useRealGps = true;
            // Power mode values of 0 or below are ignored. If two modes share a value, the first
            // one listed keeps it.
            if (alKamelCfg.PowerModeStandard > 0 && !_powerModesMap.ContainsKey(alKamelCfg.PowerModeStandard))
            {
                // Telemetry events whose power mode equals this value are stored under
                // PowerModeStandard. The two checks below work the same way for attack and
                // fanboost.
                _powerModesMap.Add(alKamelCfg.PowerModeStandard, TimeType.PowerModeStandard);
            }
            if (alKamelCfg.PowerModeAttack > 0 && !_powerModesMap.ContainsKey(alKamelCfg.PowerModeAttack))
            {
                _powerModesMap.Add(alKamelCfg.PowerModeAttack, TimeType.PowerModeAttack);
            }
            if (alKamelCfg.PowerModeFanboost > 0 && !_powerModesMap.ContainsKey(alKamelCfg.PowerModeFanboost))
            {
                _powerModesMap.Add(alKamelCfg.PowerModeFanboost, TimeType.PowerModeFanboost);
            }
            // A blank name adds no generic safety car.
            _genericSafetyCarName = alKamelCfg.GenericSafetyCarName;
        }

        _lorroRixEvent = ev;
        _lorroRixSession = session;
        // A non-null race start makes every later session info use the start passing as its date,
        // and skips the start detection in HandleSessionStatus.
        LorroRixRaceStart = raceStart;

        _convertPassingTimeToTimeOfTheDay = convertPassingTimeToTimeOfTheDay;

        // Each instance builds its own empty tables, so mappings from one session never reach
        // another instance.
        _mappingTables = new AlKamelV2MappingTables();
        _internalLogger = LogManager.GetLogger("DataStreamImpl");
        // Each path must be unique, since Dictionary.Add throws on a duplicate key and
        // construction would then fail.
        _jsonConvertToModel = new Dictionary<string, Action<DateTime, JToken>>();
        // Each key is a JSON path. One message may contain several of them, and each present
        // section is dispatched.
        _jsonConvertToModel.Add("rgps", (receivedTimeUtc, jToken) => HandleRGps(receivedTimeUtc, jToken));
        _jsonConvertToModel.Add("timing.session.info", (receivedTimeUtc, jToken) => HandleSessionInfo(receivedTimeUtc, jToken));
        _jsonConvertToModel.Add("timing.session.entry", (receivedTimeUtc, jToken) => HandleSessionEntries(receivedTimeUtc, jToken));
        _jsonConvertToModel.Add("timing.session.track.info", (receivedTimeUtc, jToken) => HandleSessionTrackInfo(receivedTimeUtc, jToken));
        _jsonConvertToModel.Add("timing.session.status", (receivedTimeUtc, jToken) => HandleSessionStatus(receivedTimeUtc, jToken));
        _jsonConvertToModel.Add("timing.session.trackLimits", (receivedTimeUtc, jToken) => HandleSessionTrackLimits(receivedTimeUtc, jToken));
        _jsonConvertToModel.Add("timing.session.flags", (receivedTimeUtc, jToken) => HandleSessionFlags(receivedTimeUtc, jToken));
        _jsonConvertToModel.Add("timing.analysis.laps", (receivedTimeUtc, jToken) => HandleAnalysisLaps(receivedTimeUtc, jToken));
        _jsonConvertToModel.Add("timing.analysis.pitIn", (receivedTimeUtc, jToken) => HandleAnalysisPitIn(receivedTimeUtc, jToken));
        _jsonConvertToModel.Add("timing.analysis.pitOut", (receivedTimeUtc, jToken) => HandleAnalysisPitOut(receivedTimeUtc, jToken));
        _jsonConvertToModel.Add("timing.liveEvents.sector", (receivedTimeUtc, jToken) => HandleLiveEventsSector(receivedTimeUtc, jToken));
        _jsonConvertToModel.Add("timing.liveEvents.section", (receivedTimeUtc, jToken) => HandleLiveEventsSection(receivedTimeUtc, jToken));
        _jsonConvertToModel.Add("timing.liveEvents.topSpeed", (receivedTimeUtc, jToken) => HandleLiveEventsTopSpeed(receivedTimeUtc, jToken));
        _jsonConvertToModel.Add("timing.liveEvents.fl", (receivedTimeUtc, jToken) => HandleLiveEventsFL(receivedTimeUtc, jToken));
        _jsonConvertToModel.Add("timing.liveEvents.pitIn", (receivedTimeUtc, jToken) => HandleLiveEventsPitIn(receivedTimeUtc, jToken));
        _jsonConvertToModel.Add("timing.liveEvents.pitOut", (receivedTimeUtc, jToken) => HandleLiveEventsPitOut(receivedTimeUtc, jToken));
        _jsonConvertToModel.Add("raceControl.messages", (receivedTimeUtc, jToken) => HandleRaceControlMessage(receivedTimeUtc, jToken));
        _jsonConvertToModel.Add("telemEvent", (receivedTimeUtc, jToken) => HandleTelemEvent(receivedTimeUtc, jToken));
        _jsonConvertToModel.Add("weather", (receivedTimeUtc, jToken) => HandleWeather(receivedTimeUtc, jToken));
        _jsonConvertToModel.Add("timing.liveEvents.loop", (receivedTimeUtc, jToken) => HandleLiveEventsLoop(receivedTimeUtc, jToken));
        // x2.passing messages feed the X2 interval chain. That chain needs lap-line passings
        // already saved by analysis or live laps.
        _jsonConvertToModel.Add("x2.passing", (receivedTimeUtc, jToken) => HandleX2SpeedAndAcc(receivedTimeUtc, jToken));
    }

    /// <summary>
    /// Routes one decoded message by its code, and ignores any other code. Any exception, such as a
    /// body that cannot be read as JSON, is logged as a warning and not rethrown, so one bad
    /// message does not stop the stream.
    /// </summary>
    public void OnReceiveMessage(DateTime receivedTimeUtc, string msgType, object msg)
    {
        if (String.IsNullOrEmpty(msgType)) return;

        // A body that is not a string becomes null here.
        String simpleMsg = msg as String;

        try
        {

            switch (msgType)
            {
                case "LOGIN":
                {
                    // The login reply sets the ping interval. ACK messages refresh the last ping
                    // time.
                    LoginResponse loginResp = JsonConvert.DeserializeObject<LoginResponse>(simpleMsg);
                    if (loginResp != null)
                    {
                        // The ping rate from the reply is passed on as is. The derived class
                        // decides what to do with it.
                        SetPingInterval(loginResp.PingRate);
                    }
                }
                break;

                case "JSON":
                {
                    // All session, timing, race control, GPS and telemetry data arrives through
                    // this branch.
                    ParseJson(receivedTimeUtc, simpleMsg);
                }
                break;

                case "ERROR":
                {
                    // The flag is set before parsing, so it stays set even when the body cannot be
                    // read and the catch below logs the failure instead.
                    _hasError = true;
                    Error error = JsonConvert.DeserializeObject<Error>(simpleMsg);
                    // When the error body cannot be read as a reason, the raw text is kept.
                    _errorMsg = error?.Reason ?? simpleMsg;
                    _internalLogger.Warn(_errorMsg);
                }
                break;

                case "ACK":
                {
                    // The local UTC clock is stored here, not the stamp the message was received
                    // with.
                    _lastPingReceived = DateTime.UtcNow;
                }
                break;
            }
        }
        catch (Exception exc)
        {
            _internalLogger.Warn("OnReceiveMessage error : " + exc.Message);
        }
    }

    /// <summary>
    /// The lock serializes message handling, so the converters and their shared state are not run
    /// concurrently.
    /// </summary>
    protected void HandleMessage(string srvMessage, DateTime utcTimeStamp)
    {
        // Takes one raw line and the time it was received. The lock covers the whole message,
        // including every handler that ParseJson calls, so the lap finders, mapping tables and
        // saved passings change for one message at a time, in arrival order.
        lock (_handleMessageSyncLock)
        {
            // The error state is reset for each message, so it reflects only the latest one.
            _errorMsg = null;
            _hasError = false;

            if (String.IsNullOrEmpty(srvMessage))
            {
                // An empty line still clears the error state from the previous message.
                return;
            }

            // Line breaks are removed so each message logs on one line.
            LogMessage(utcTimeStamp, srvMessage.Replace("\r\n", String.Empty));

            // The returned pair carries the message code in Item1 and the body in Item2.
            var msgPart = AlKamelV2Helper.ExtractMessageCodeAndJson(srvMessage);
            // Text without a recognizable code is dropped.
            if (msgPart.Item1 == null)
            {
                return;
            }

            // The caller's stamp becomes the receive time of every record built from this message.
            OnReceiveMessage(utcTimeStamp, msgPart.Item1, msgPart.Item2);
        }
    }

    /// <summary>
    /// Builds a "command:id:channel:json" line ending in CRLF, with null id, channel or data
    /// written as empty. For example, ("PING", null, null, null) gives "PING:::\r\n".
    /// </summary>
    protected byte[] CreateCmdMessage(string command, string id = null, string channel = null, object data = null)
    {
        // Any serialization error is logged as a warning, and the caller gets null instead of an
        // exception.
        try
        {
            // Without a command there is nothing to send, so the result is null.
            if (String.IsNullOrEmpty(command))
            {
                return null;
            }

            String jsonData = null;
            if (data != null)
            {
                jsonData = JsonConvert.SerializeObject(data);
            }

            // Data that serializes to nothing means no message is sent.
            if (String.IsNullOrEmpty(jsonData) && data != null)
            {
                return null;
            }

            if (jsonData == null)
            {
                // No data is sent as an empty fourth part, which is the case in the PING example
                // above.
                jsonData = String.Empty;
            }

            if (id == null)
            {
                id = String.Empty;
            }

            if (channel == null)
            {
                channel = String.Empty;
            }
            // The null parts are empty strings by now, so the line always has four colon-separated
            // parts and ends in CRLF.
            String commandMsg = $"{command}:{id}:{channel}:{jsonData}\r\n";
            return System.Text.Encoding.UTF8.GetBytes(commandMsg);
        }
        catch (Exception exc)
        {
            _internalLogger.Warn("CreateCmdMessage error : " + exc.Message);
            return null;
        }
    }

    /// <summary>
    /// Parses the body once and runs every registered handler whose path is present, each with the
    /// same receive time. Handler results are not checked. A JSON syntax error is logged as a
    /// warning, and no handler runs for that message.
    /// </summary>
    protected void ParseJson(DateTime receivedTimeUtc, string json)
    {
        if (String.IsNullOrEmpty(json))
        {
            return;
        }

        try
        {
            // A root that is not a JSON object is ignored without an error.
            JObject rootObj = JsonConvert.DeserializeObject(json) as JObject;
            if (rootObj != null)
            {
                foreach (KeyValuePair<String, Action<DateTime, JToken>> parserAction in _jsonConvertToModel)
                {
                    // SelectToken follows the dotted path through nested objects.
                    // "timing.session.info" reads root["timing"]["session"]["info"], and the
                    // result is null when any step is missing.
                    JToken token = rootObj.SelectToken(parserAction.Key);
                    if (token != null)
                    {
                        parserAction.Value(receivedTimeUtc, token);
                    }
                }
            }
        }
        catch (Exception exc)
        {
            _internalLogger.Warn("ParseJson error : " + exc.Message);
        }
    }

    /// <summary>
    /// Returns null for empty input, a missing key or a parse error. Errors are only logged.
    /// </summary>
    protected T ParseJsonExact<T>(string key, string json)
            where T : class
    {
        if (String.IsNullOrEmpty(json))
        {
            return null;
        }

        if (String.IsNullOrEmpty(key))
        {
            return null;
        }

        try
        {
            JObject rootObj = JsonConvert.DeserializeObject(json) as JObject;
            if (rootObj != null)
            {
                JToken token = rootObj.SelectToken(key);
                if (token != null)
                {
                    // Only the selected token is converted to T, with the serializer's default
                    // settings.
                    return token.ToObject<T>();
                }
            }
            // A root that is not an object, or a missing key, ends here with null.
            return null;
        }
        catch (Exception exc)
        {
            _internalLogger.Warn("ParseJsonParseJsonExact error : " + exc.Message);
            return null;
        }
    }

    #region Mapping tables

    /// <summary>
    /// Replays the records held for each newly added car. Laps go first so the lap finders are
    /// filled before the pit, sector, section, speed, GPS and telemetry lookups that need a lap.
    /// </summary>
    protected void MapsChanged(object sender, MapAddedEventArgs e)
    {
        // Runs when cars are added to the map. With no added cars, nothing is replayed.
        if (!e.AddedCars.IsNullOrEmpty())
        {
            foreach (string participant in e.AddedCars)
            {
                // All held record kinds for this participant are fetched before any replay runs.
                IEnumerable<KeyValuePair<DateTime, TimingAnalysisLaps>> timingAnalysisLaps = _tempFifo.GetTimingAnalysisLaps(participant);
                IEnumerable<KeyValuePair<DateTime, TimingAnalysisPitIns>> timingAnalysisPitIns = _tempFifo.GetTimingAnalysisPitIns(participant);
                IEnumerable<KeyValuePair<DateTime, TimingAnalysisPitOuts>> timingAnalysisPitOuts = _tempFifo.GetTimingAnalysisPitOuts(participant);
                IEnumerable<KeyValuePair<DateTime, TimingLiveEventsSector>> timingLiveEventsSector = _tempFifo.GetTimingLiveEventsSector(participant);
                IEnumerable<KeyValuePair<DateTime, TimingLiveEventsFL>> timingLiveEventsFL = _tempFifo.GetTimingLiveEventsFL(participant);
                IEnumerable<KeyValuePair<DateTime, TimingLiveEventsPitIn>> timingLiveEventsPitIn = _tempFifo.GetTimingLiveEventsPitIn(participant);
                IEnumerable<KeyValuePair<DateTime, TimingLiveEventsPitOut>> timingLiveEventsPitOut = _tempFifo.GetTimingLiveEventsPitOut(participant);
                IEnumerable<KeyValuePair<DateTime, TimingLiveEventsSection>> timingLiveEventsSection = _tempFifo.GetTimingLiveEventsSection(participant);
                IEnumerable<KeyValuePair<DateTime, TimingLiveEventsTopSpeed>> timingLiveEventsTopSpeed = _tempFifo.GetTimingLiveEventsTopSpeed(participant);
                IEnumerable<KeyValuePair<string, RGpsTemp>> rGps = _tempFifo.GetRGps(participant);
                IEnumerable<(DateTime, string, TelemEvent)> telemEvent = _tempFifo.GetTelemEvent(participant);
                IEnumerable<KeyValuePair<DateTime, TimingSessionTrackLimit>> timingSessionTrackLimits = _tempFifo.GetTimingSessionTrackLimits(participant);

                if (!timingAnalysisLaps.IsNullOrEmpty())
                {
                    foreach (KeyValuePair<DateTime, TimingAnalysisLaps> analysisLap in timingAnalysisLaps)
                    {
                        // Replayed laps keep their original receive time, so lap lookups by
                        // receive time match the held GPS.
                        ConvertTimingAnalysisLaps(analysisLap.Key, analysisLap.Value);
                    }
                }

                // Each replayed pit batch is queued at once. Other kinds are queued by their
                // converters.
                if (!timingAnalysisPitIns.IsNullOrEmpty())
                {
                    foreach (KeyValuePair<DateTime, TimingAnalysisPitIns> pitIn in timingAnalysisPitIns)
                    {
                        // Pit replays go through the same converter. If the car is still missing,
                        // the converter holds the group again and returns an empty list, so
                        // nothing is queued.
                        List<InOutTime> inOutTimes = ConvertTimingAnalysisPitIns(pitIn.Key, pitIn.Value);
                        if (!inOutTimes.IsNullOrEmpty())
                        {
                            _fifos.AddInOutTime(inOutTimes);
                        }
                    }
                }

                if (!timingAnalysisPitOuts.IsNullOrEmpty())
                {
                    foreach (KeyValuePair<DateTime, TimingAnalysisPitOuts> pitOut in timingAnalysisPitOuts)
                    {
                        List<InOutTime> inOutTimes = ConvertTimingAnalysisPitOuts(pitOut.Key, pitOut.Value);
                        if (!inOutTimes.IsNullOrEmpty())
                        {
                            _fifos.AddInOutTime(inOutTimes);
                        }
                    }
                }

                if (!timingLiveEventsSector.IsNullOrEmpty())
                {
                    foreach (KeyValuePair<DateTime, TimingLiveEventsSector> sector in timingLiveEventsSector)
                    {
                        // Each replay converter checks the car again and holds the record again if
                        // the car is still missing. Records whose lap cannot be found are dropped
                        // at this point.
                        ConvertTimingLiveEventsSector(sector.Key, sector.Value);
                    }
                }

                if (!timingLiveEventsFL.IsNullOrEmpty())
                {
                    foreach (KeyValuePair<DateTime, TimingLiveEventsFL> FL in timingLiveEventsFL)
                    {
                        ConvertTimingLiveEventsFL(FL.Key, FL.Value);
                    }
                }

                if (!timingLiveEventsPitIn.IsNullOrEmpty())
                {
                    foreach (KeyValuePair<DateTime, TimingLiveEventsPitIn> inPit in timingLiveEventsPitIn)
                    {
                        ConvertTimingLiveEventsPitIn(inPit.Key, inPit.Value);
                    }
                }

                if (!timingLiveEventsPitOut.IsNullOrEmpty())
                {
                    foreach (KeyValuePair<DateTime, TimingLiveEventsPitOut> outPit in timingLiveEventsPitOut)
                    {
                        ConvertTimingLiveEventsPitOut(outPit.Key, outPit.Value);
                    }
                }

                if (!timingLiveEventsSection.IsNullOrEmpty())
                {
                    foreach (KeyValuePair<DateTime, TimingLiveEventsSection> evSection in timingLiveEventsSection)
                    {
                        ConvertTimingLiveEventsSection(evSection.Key, evSection.Value);
                    }
                }

                if (!timingLiveEventsTopSpeed.IsNullOrEmpty())
                {
                    foreach (KeyValuePair<DateTime, TimingLiveEventsTopSpeed> evTopSpeed in timingLiveEventsTopSpeed)
                    {
                        ConvertTimingLiveEventsTopSpeed(evTopSpeed.Key, evTopSpeed.Value);
                    }
                }

                if (!rGps.IsNullOrEmpty())
                {
                    // Held positions are converted with their stored receive time, so their lap
                    // comes from the receive-time finder as it stands after the laps above were
                    // replayed.
                    List<Gps> gpsList = new List<Gps>();
                    foreach (KeyValuePair<string, RGpsTemp> rgpsCar in rGps)
                    {
                        Gps gps = ConvertRgpsTemp(rgpsCar);
                        if (gps != null)
                        {
                            gpsList.Add(gps);
                        }
                    }

                    if (!gpsList.IsNullOrEmpty())
                    {
                        // All replayed positions for the car are queued in one batch.
                        _fifos.AddGps(gpsList);
                    }
                }

                if (!telemEvent.IsNullOrEmpty())
                {
                    List<InOutTime> inOutTimes = new List<InOutTime>();
                    foreach (var telemEventPart in telemEvent)
                    {
                        // Held telemetry comes back as a tuple, so it is rebuilt into the
                        // key-value pair that ConvertTelemEvents takes, with the car number as the
                        // key.
                        InOutTime inOutTime = ConvertTelemEvents(telemEventPart.Item1, new KeyValuePair<string, TelemEvent>(telemEventPart.Item2, telemEventPart.Item3));
                        if (inOutTime != null)
                        {
                            inOutTimes.Add(inOutTime);
                        }
                    }
                    if(!inOutTimes.IsNullOrEmpty())
                    {
                        _fifos.AddInOutTime(inOutTimes);
                    }

                }

                if (!timingSessionTrackLimits.IsNullOrEmpty())
                {
                    var raceMessages = new List<RaceMessage>();
                    foreach (var rmPart in timingSessionTrackLimits)
                    {
                        // Each held deletion is converted with the receive time stored with it,
                        // not the time of the replay.
                        var rm = ConvertTimingSessionTrackLimits(rmPart.Key, rmPart.Value);
                        if(rm != null)
                        {
                            raceMessages.Add(rm);
                        }
                    }

                    if(raceMessages.Count > 0)
                    {
                        // All converted deletions for the car are queued in one batch.
                        _fifos.AddRaceMessage(raceMessages);
                    }
                }
            }
        }
    }

    #endregion

    #region Conversion

    /// <summary>
    /// Returns -1 while no session date is known. Otherwise the date is shifted by the race time,
    /// for example 1000000 + 65000 = 1065000.
    /// </summary>
    protected long ComputePassingTime(long racetime)
    {
        if (_sessionInfo == null || _sessionInfo.Date == 0)
        {
            return -1;
        }
        else
        {
            // Date already holds a converted time, so the sum is in the same time base as passings
            // from ConvertPassing.
            return _sessionInfo.Date + racetime;
        }
    }

    /// <summary>
    /// Race time is milliseconds since the session date. For example, passing 1065000 with date
    /// 1000000 gives 65000. It is -1 without a date.
    /// </summary>
    protected double ComputeRaceTime(long passingtime)
    {
        if (_sessionInfo == null || _sessionInfo.Date == 0L)
        {
            return -1;
        }
        else
        {
            // A passing before the session date gives a negative race time. For example, passing
            // 900000 with date 1000000 gives -100000. No clamping is done.
            TimeSpan rt = TimeSpan.FromMilliseconds(passingtime - _sessionInfo.Date);
            return rt.TotalMilliseconds;
        }
    }

    /// <summary>
    /// When conversion is on, passing times are shifted by the gap between the current UTC clock
    /// and the feed time. For example, now at 1700000003600000 and a passing of 3600000 give an
    /// offset of 1700000000000000.
    /// </summary>
    protected long ConvertPassing(long passingTime, bool memorizeConvertPassingTimeToTimeOfTheDay = false)
    {
        if (_convertPassingTimeToTimeOfTheDay)
        {
            var offset = _passingTimeToTimeOfTheDayOffset;
            // Until an offset is stored, each call computes its own offset from the current clock.
            // Only a caller asking to memorize fixes the offset for the session.
            if (_passingTimeToTimeOfTheDayOffset == 0L)
            {
                if (memorizeConvertPassingTimeToTimeOfTheDay)
                {
                    // The offset is memorized only once, on the first detected session start, so
                    // later passings share that reference.
                    _passingTimeToTimeOfTheDayOffset = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(DateTime.UtcNow) - passingTime;
                    offset = _passingTimeToTimeOfTheDayOffset;
                }
                else
                {
                    // Without a stored offset, the result is always the current clock, whatever
                    // passing was given. For example, a passing of 5000 converted at now
                    // 1700000003600000 gets offset 1699999998600000 and comes out as
                    // 1700000003600000.
                    offset = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(DateTime.UtcNow) - passingTime;
                }
            }
            return passingTime + offset;
        }
        else
        {
            return passingTime;
        }
    }

    /// <summary>
    /// Returns false and sets the error state for a missing or unreadable session object. A session
    /// change returns true without storing the new info.
    /// </summary>
    private bool HandleSessionInfo(DateTime receivedTimeUtc, JToken sessionInfoToken)
    {
        // The same text is used for a missing token and for an object that converts to null.
        string errMsg = "Invalid session object.";
        if (sessionInfoToken == null)
        {
            _hasError = true;
            _errorMsg = errMsg;
            return false;
        }

        try
        {
            // This class always implements IAutoSessionSupported, so the cast succeeds and
            // requestAuto equals IsSessionAutoEnabled.
            var aMdl = (IAutoSessionSupported)this;
            bool requestAuto = aMdl != null && aMdl.IsSessionAutoEnabled && aMdl.IsSessionAutoSupported;

            // Conversion errors go to the catch below, which logs them and sets the error state
            // with the exception text.
            var sessionInfo = sessionInfoToken.ToObject<TimingSessionInfo>();
            if (sessionInfo != null)
            {
                // A different positive session id means a new session has started on the feed.
                if (sessionInfo.SessionDbId > 0 && _sessionInfo != null && _sessionInfo.SessionDbId != sessionInfo.SessionDbId)
                {
                    // In auto mode, a new session whose championship matches the filter, or any
                    // session when no filter is set, is flagged for the automatic switch and is
                    // not treated as a stop.
                    if (requestAuto)
                    {
                        // For example, the filter "gt" matches a championship named "Endurance GT
                        // Cup". A new session with a blank championship name matches only when the
                        // filter is blank too.
                        if (string.IsNullOrWhiteSpace(SessionAutoFilter) ||
                            (!string.IsNullOrWhiteSpace(sessionInfo.ChampName)
                            && !string.IsNullOrWhiteSpace(SessionAutoFilter)
                            && sessionInfo.ChampName.Contains(SessionAutoFilter, StringComparison.CurrentCultureIgnoreCase)))
                        {
                            // The new session's type from GetSessionType, its name and the
                            // detection flag are written to the auto session object held by
                            // _fifos.
                            this._fifos.AutoSessionObject.SessionType = this.GetSessionType(sessionInfo.Type);
                            this._fifos.AutoSessionObject.SessionName = sessionInfo.Name;
                            this._fifos.AutoSessionObject.IsNewDataStreamSessionDetected = true;
                            // Returning before the store keeps the old session info, so HasSession
                            // stays true and later timing data still uses the old date.
                            return true;
                        }
                    }

                    // Without an automatic switch, the status event is raised with its stop flag
                    // set.
                    OnCxStatusChanged(new DataStreamStatusEventArgs(_status, $"End of session Id ({_sessionInfo.SessionDbId}) detected. Streaming is stopping.", true));
                    // The new info is not stored in this case either, so the old date stays in use
                    // until the stream stops.
                    return true;
                }

                // The received time of the first session info is kept across later updates.
                sessionInfo.ReceivedTimeUtc = _sessionInfo == null ?
                    AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc)
                    : _sessionInfo.ReceivedTimeUtc;
                // From here on HasSession is true, which lets every other handler run.
                this._sessionInfo = sessionInfo;
                // The feed date is converted first. An existing race start record then overrides
                // it, so race times stay relative to the recorded start.
                this._sessionInfo.Date = this.ConvertPassing(this._sessionInfo.Date);
                if(this.LorroRixRaceStart != null)
                {
                    this._sessionInfo.Date = this.LorroRixRaceStart.PassingTime;
                }

                // Safety cars from this message are collected and queued together.
                List<LorroRix.ObjectData.Car> cars = new List<LorroRix.ObjectData.Car>();
                // The configured generic safety car is added with every session info, so GPS can
                // map it before any entry message.
                if (!_genericSafetyCarName.IsNullOrEmpty())
                {
                    cars.Add(new LorroRix.ObjectData.Car()
                    {
                        CarNumber = _genericSafetyCarName,
                        EventId = LorroRixEvent.Id,
                        ProviderId = _genericSafetyCarName,
                        PitPosition = CarPitStopPosition.None,
                        IsSafetyCar = true,
                        Color = "#FFFF0000",
                        Watch = true
                    });
                }
                if (!sessionInfo.OfficialVehicles.IsNullOrEmpty())
                {
                    foreach (KeyValuePair<string, OfficialVehicle> officialVehiclePart in sessionInfo.OfficialVehicles)
                    {
                        OfficialVehicle officialVehicle = officialVehiclePart.Value;
                        if (officialVehicle != null)
                        {
                            string carNumber = officialVehicle.Name;
                            // An official vehicle without a name falls back to its dictionary key.
                            // It is skipped when both are empty.
                            if (carNumber == null)
                            {
                                carNumber = officialVehiclePart.Key;
                                if (String.IsNullOrEmpty(carNumber))
                                {
                                    continue;
                                }
                            }

                            // Each official vehicle is sent as a safety car whose car number and
                            // provider id are the chosen name, with no pit position, a red color
                            // and Watch on.
                            LorroRix.ObjectData.Car car = new LorroRix.ObjectData.Car()
                            {
                                CarNumber = carNumber,
                                EventId = LorroRixEvent.Id,
                                ProviderId = carNumber,
                                PitPosition = CarPitStopPosition.None,
                                IsSafetyCar = true,
                                Color = "#FFFF0000",
                                Watch = true
                            };
                            cars.Add(car);
                        }
                    }
                }

                if (!cars.IsNullOrEmpty())
                {
                    // Cars are queued on every session info, so the same vehicles are sent again
                    // each time the info is sent again.
                    _fifos.AddCar(cars);
                }
                return true;
            }
            else
            {
                _hasError = true;
                _errorMsg = errMsg;
                _internalLogger.Error(errMsg);
                return false;
            }
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            _hasError = true;
            _errorMsg = exc.Message;
            return false;
        }
    }

    private bool HandleSessionEntries(DateTime receivedTimeUtc, JToken sessionEntriesToken)
    {
        // Entries, like every timing section except session info, are ignored until a session info
        // has been received.
        if (sessionEntriesToken == null || !this.HasSession)
        {
            return false;
        }

        try
        {
            // The entries are keyed by car number. The key is the fallback when an entry has no
            // number, and an entry is skipped when both are empty.
            var sessionEntries = sessionEntriesToken.ToObject<TimingSessionEntries>();
            if (!sessionEntries.IsNullOrEmpty())
            {
                List<LorroRix.ObjectData.Car> cars = new List<LorroRix.ObjectData.Car>();
                foreach (var senPart in sessionEntries)
                {
                    TimingSessionEntry en = senPart.Value;
                    if (en != null)
                    {
                        string carNumber = en.Number;
                        if (carNumber == null)
                        {
                            carNumber = senPart.Key;
                            if (string.IsNullOrEmpty(carNumber))
                            {
                                continue;
                            }
                        }
                        // Class, team and tyres are copied from the feed as they are. The provider
                        // id equals the car number, which is also the key of MapCars.
                        LorroRix.ObjectData.Car car = new LorroRix.ObjectData.Car()
                        {
                            CarNumber = carNumber,
                            Category = en.Class,
                            EventId = LorroRixEvent.Id,
                            ProviderId = carNumber,
                            TeamName = en.Team,
                            PitPosition = CarPitStopPosition.None,
                            TyreManufacturer = en.Tires
                        };
                        cars.Add(car);

                        if (!en.Drivers.IsNullOrEmpty())
                        {
                            var drivers = new List<LorroRix.ObjectData.Driver>(en.Drivers.Count);
                            foreach (KeyValuePair<string, DataModel.Driver> driverPart in en.Drivers)
                            {
                                if (driverPart.Value != null)
                                {
                                    // Drivers are keyed in two ways. "car_driverNumber" maps to
                                    // the full name, which is how timing messages name a driver.
                                    // "car_name" is the provider id used for database lookups.
                                    var driver = driverPart.Value;
                                    // A missing first or last name leaves a leading or trailing
                                    // space. For example, a last name alone gives " Smith".
                                    string name = (driver.FirstName ?? String.Empty) + " " + (driver.LastName ?? String.Empty);
                                    // For car "7" with driver number 2 named "A B",
                                    // participantNumber is "7_2" and providerId is "7_A B".
                                    string participantNumber = carNumber + "_" + driver.Number;
                                    string providerId = carNumber + "_" + name;
                                    string shortName = driver.ShortName;
                                    // The short name falls back to the last name, then the first
                                    // name, and is empty when all three are blank.
                                    if (string.IsNullOrWhiteSpace(shortName))
                                    {
                                        shortName = driver.LastName ?? driver.FirstName;
                                        if (string.IsNullOrWhiteSpace(shortName))
                                        {
                                            shortName = null;
                                        }
                                    }
                                    // The short name is cut to three letters and uppercased. For
                                    // example, "Smith" becomes "SMI".
                                    if (!string.IsNullOrEmpty(shortName) && (shortName.Length > 3))
                                    {
                                        // Names of three letters or fewer are kept whole before
                                        // uppercasing. For example, "Li" becomes "LI".
                                        shortName = shortName.Substring(0, 3);
                                    }
                                    drivers.Add(new LorroRix.ObjectData.Driver()
                                    {
                                        Name = name,
                                        ProviderId = providerId,
                                        IsUsed = true,
                                        Order = driver.Number,
                                        Category = driver.License,
                                        ShortName = shortName?.ToUpper()
                                    });
                                    // A later entry for the same car and driver number overwrites
                                    // the name. Laps, pits and live events use this table to turn
                                    // a driver number into a name, and then into a provider id.
                                    _mappingTables.MapDriverProviderId[participantNumber] = name;
                                }
                            }
                            car.Drivers = drivers;
                        }

                        LorroRix.ObjectData.Car bCar;
                        // A car already known keeps its database id, and its drivers take ids
                        // matched by provider id, so re-sent entries update rather than duplicate.
                        if (_fifos.MapCars.TryGetValue(carNumber, out bCar))
                        {
                            // The new Car object takes the known id, so the queued car stands for
                            // the existing record.
                            car.Id = bCar.Id;
                            foreach (LorroRix.ObjectData.Driver driver in car.Drivers)
                            {
                                driver.CarId = bCar.Id;
                                long driverId = -1;
                                // A driver not found in MapDrivers keeps its default id.
                                if (_fifos.MapDrivers.TryGetValue(driver.ProviderId, out driverId))
                                {
                                    driver.Id = driverId;
                                }
                            }
                        }
                    }
                }
                if (!cars.IsNullOrEmpty())
                {
                    // Every entry of the message is queued in one batch, including cars that were
                    // already known.
                    _fifos.AddCar(cars);
                }
                return true;
            }
            else
            {
                return false;
            }
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    private bool HandleSessionTrackInfo(DateTime receivedTimeUtc, JToken sessionTrackInfoToken)
    {
        if (sessionTrackInfoToken == null || !this.HasSession)
        {
            return false;
        }

        try
        {
            // A null object returns false. Conversion errors are logged and also return false.
            var sessionTrackInfo = sessionTrackInfoToken.ToObject<TimingSessionTrackInfo>();
            if (sessionTrackInfo != null)
            {
                // Without a sector count no mapping is built, and loops and sections stay unmapped
                // too.
                if (!sessionTrackInfo.NumberOfSectors.HasValue)
                {
                    return false;
                }

                // Mappings must exist before laps arrive. Sector, loop and section times with no
                // mapping are dropped.
                _mappingTables.CreateInterMapping(sessionTrackInfo.NumberOfSectors.Value);
                // Missing loop or section lists are passed on as null.
                _mappingTables.CreateLoopMapping(sessionTrackInfo.TimingLoops?.Values);
                _mappingTables.CreateXtraSectionMapping(sessionTrackInfo.Sections?.Values);

                // Only loops and sections that received a time type are written back to the track
                // as mappings.
                List<LoopTimeInfo> assignedLoopsInfo = new List<LoopTimeInfo>();
                if (!_mappingTables.MapLoop.IsNullOrEmpty())
                {
                    if (sessionTrackInfo.TimingLoops != null)
                    {
                        foreach (TimingSessionTrackInfoTimingLoops timingLoop in sessionTrackInfo.TimingLoops.Values)
                        {
                            // Loops are matched by their index string. Live loop events and
                            // analysis loop sectors look up MapLoop the same way, with the loop
                            // number as text.
                            if (_mappingTables.MapLoop.TryGetValue(timingLoop.Index, out TimeType tType))
                            {
                                assignedLoopsInfo.Add(new LoopTimeInfo()
                                {
                                    ProviderId = timingLoop.Index,
                                    LoopName = timingLoop.Name,
                                    TimeType = tType
                                });
                            }
                        }
                    }
                }

                List<XtraSectionInfo> assignedSectionsInfo = new List<XtraSectionInfo>();
                if (!_mappingTables.MapExtraSection.IsNullOrEmpty())
                {
                    if (sessionTrackInfo.Sections != null)
                    {
                        foreach (TimingSessionTrackInfoSection section in sessionTrackInfo.Sections.Values)
                        {
                            // Sections are matched by name, and each name maps to both a time type
                            // and a speed type.
                            if (_mappingTables.MapExtraSection.TryGetValue(section.Name, out (TimeType, SpeedType) tType))
                            {
                                assignedSectionsInfo.Add(new XtraSectionInfo()
                                {
                                    XtraSectionName = section.Name,
                                    TimeType = tType.Item1,
                                    SpeedType = tType.Item2
                                });
                            }
                        }
                    }
                }

                bool assignedLoop = assignedLoopsInfo.Count > 0;
                bool assignedSection = assignedSectionsInfo.Count > 0;
                // The track record is written only when at least one loop or section matched a
                // known time type.
                if (assignedLoop || assignedSection)
                {
                    // The event track is read from the model service. When the event has no track,
                    // nothing is saved and the message still counts as handled.
                    Track availabledTrack = _mdl.SrvTrack.GetEventTrack(_lorroRixEvent.Id);
                    if (availabledTrack != null)
                    {
                        // A failure saving the track mapping is logged, and the message still
                        // counts as handled.
                        try
                        {
                            if (assignedLoop)
                            {
                                // Each mapping is stored on the track as a compact JSON array of
                                // the info objects built above.
                                availabledTrack.LoopsMapping = Newtonsoft.Json.JsonConvert.SerializeObject(assignedLoopsInfo.ToArray(), Newtonsoft.Json.Formatting.None);
                            }
                            if (assignedSection)
                            {
                                availabledTrack.ExtraSectionsMapping = Newtonsoft.Json.JsonConvert.SerializeObject(assignedSectionsInfo.ToArray(), Newtonsoft.Json.Formatting.None);
                            }

                            // Saving and client notification are done by one service call. A
                            // failure there is caught just below.
                            _mdl.SrvTrack.SetTracksAndNotifyClients(new List<LorroRix.ObjectData.Track>() { availabledTrack });
                        }
                        catch (Exception exc)
                        {
                            _internalLogger.Error(exc.Message);
                        }
                    }
                }

                // Returns true even when no loop or section matched and nothing was saved.
                return true;
            }
            else
            {
                return false;
            }
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    private bool HandleSessionFlags(DateTime receivedTimeUtc, JToken sessionFlag)
    {
        if (sessionFlag == null || !this.HasSession)
        {
            return false;
        }

        try
        {
            var sessionFlags = sessionFlag.ToObject<TimingSessionFlags>();
            if (!sessionFlags.IsNullOrEmpty())
            {
                List<RaceItem> raceItems = new List<RaceItem>();
                // One receive stamp is shared by every flag in the message.
                var receivedTimeI64 = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);
                foreach (var flagPart in sessionFlags)
                {
                    var flag = flagPart.Value;
                    if (!String.IsNullOrEmpty(flag?.Type))
                    {
                        // Flag types without a mapping are ignored.
                        ItemType itemType = _mappingTables.GetRaceItem(flag.Type);
                        if (itemType != ItemType.Not_Defined)
                        {
                            // Flag times are converted without memorizing, so they never fix the
                            // offset.
                            long passingTime = ConvertPassing(flag.Time);
                            // The flag info text becomes the name when present. Otherwise the item
                            // type name is used.
                            string raceItemName = !String.IsNullOrWhiteSpace(flag.Info) ? flag.Info : itemType.ToString();
                            RaceItem raceItem = new RaceItem()
                            {
                                ItemType = itemType,
                                Name = raceItemName,
                                SessionId = LorroRixSession.Id,
                                PassingTime = passingTime,
                                RaceTime = ComputeRaceTime(passingTime),
                                ReceivedTime = receivedTimeI64,
                                SectorId = flag.Sector == 0 ? null : flag.Sector.ToString()
                            };

                            raceItems.Add(raceItem);
                        }
                    }
                }
                if (!raceItems.IsNullOrEmpty())
                {
                    // All mapped flags of the message are queued in one batch.
                    _fifos.AddRaceItem(raceItems);
                }
                return true;
            }
            else
            {
                return false;
            }
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    private bool HandleSessionTrackLimits(DateTime receivedTimeUtc, JToken sessionTracklimits)
    {
        if (sessionTracklimits == null || !this.HasSession)
        {
            return false;
        }

        try
        {
            // A null or empty dictionary returns false.
            var sessionTrackLimits = sessionTracklimits.ToObject<TimingSessionTrackLimits>();
            if (!sessionTrackLimits.IsNullOrEmpty())
            {
                List<RaceMessage> messages = new List<RaceMessage>();
                foreach (var sessionTrackLimitPart in sessionTrackLimits)
                {
                    TimingSessionTrackLimit sessionTrackLimit = sessionTrackLimitPart.Value;
                    if(sessionTrackLimit != null)
                    {
                        // The dictionary key is kept as the external id of the deletion.
                        sessionTrackLimit.ExternalId = sessionTrackLimitPart.Key;
                        var carNumber = sessionTrackLimit.Participant;
                        // Deletions without a participant are dropped. Those for unknown cars are
                        // held until the car appears.
                        if (carNumber != null)
                        {
                            LorroRix.ObjectData.Car car;
                            // Deletions for known cars are converted now, with this message's
                            // receive time.
                            if (_fifos.MapCars.TryGetValue(carNumber, out car))
                            {
                                var message = ConvertTimingSessionTrackLimits(receivedTimeUtc, sessionTrackLimit);
                                if(message != null)
                                {
                                    messages.Add(message);
                                }
                            }
                            else
                            {
                                // Held deletions wait in _tempFifo until MapsChanged converts them
                                // with this same receive time.
                                _tempFifo.AddTimingSessionTrackLimit(receivedTimeUtc, sessionTrackLimit);
                            }
                        }
                    }
                }

                if(!messages.IsNullOrEmpty())
                {
                    _fifos.AddRaceMessage(messages);
                }

                return true;
            }
            else
            {
                return false;
            }
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    /// <summary>
    /// Builds the track-limits deletion message. It returns null for a car that is still unknown,
    /// so replays skip those.
    /// </summary>
    private RaceMessage ConvertTimingSessionTrackLimits(DateTime receivedTimeUtc, TimingSessionTrackLimit trackLimit)
    {
        try
        {
            if (trackLimit == null)
            {
                return null;
            }
            var receivedTimeI64 = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);
            var carNumber = trackLimit.Participant;
            // The car is checked again here because MapsChanged calls this method directly on
            // replay.
            if (_fifos.MapCars.TryGetValue(carNumber, out LorroRix.ObjectData.Car car))
            {
                // The feed time of the deletion becomes its passing time and is also part of its
                // external id.
                var passingTime = ConvertPassing(trackLimit.Time);
                string labelLaps = string.Empty;
                string labelLap = "LAP";
                if (!trackLimit.AffectedLaps.IsNullOrEmpty())
                {
                    foreach (var affectedLapNumber in trackLimit.AffectedLaps.Values)
                    {
                        // Affected laps are joined in feed order. For example, laps 3 and 7 give
                        // "3, 7" with the label "LAPS".
                        labelLaps = string.IsNullOrEmpty(labelLaps) ? affectedLapNumber.ToString() : labelLaps + $", {affectedLapNumber}";
                    }

                    labelLap = trackLimit.AffectedLaps.Count > 1 ? "LAPS" : "LAP";
                }
                else 
                {
                    // "(missing)" keeps the message readable when no lap numbers are given.
                    labelLaps = "(missing)";
                }

                string translatedTracklimits = String.IsNullOrEmpty(trackLimit.TrackLimitsName) ? String.Empty :
                    "AT " + trackLimit.TrackLimitsName;

                // For car 7 with laps 3 and 7 at "T4", the text is "CAR 7 LAPS 3, 7 DELETED FOR
                // TRACK LIMITS AT T4". With an empty track-limits name, the text ends in a space
                // after "LIMITS". The external id uses the session, car and converted passing, not
                // the feed key set in HandleSessionTrackLimits.
                return new RaceMessage()
                {
                    CarId = car.Id,
                    PassingTime = passingTime,
                    RaceTime = ComputeRaceTime(passingTime),
                    Message = $"CAR {carNumber} {labelLap} {labelLaps} DELETED FOR TRACK LIMITS {translatedTracklimits}",
                    ReceivedTime = receivedTimeI64,
                    SessionId = LorroRixSession.Id,
                    ExternalId = $"{LorroRixSession.Id}-{carNumber}-{passingTime}"
                };
            }
            return null;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return null;
        }
    }

    private bool HandleSessionStatus(DateTime receivedTimeUtc, JToken sessionStatus)
    {
        if (sessionStatus == null || !this.HasSession)
        {
            return false;
        }

        try
        {
            var sessionStatusVal = sessionStatus.ToObject<TimingSessionStatus>();
            if (sessionStatusVal != null)
            {
                // One receive stamp is shared by every record built from this status.
                long receivedTimeI64 = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);

                // An unmapped or missing current flag gives Not_Defined, which blocks the start
                // detection below.
                ItemType flag = _mappingTables.GetRaceItem(sessionStatusVal.CurrentFlag);
                // This item is used in three ways: it becomes the race start item, its type is
                // checked against CheckeredFlag, and it becomes the RaceFinished item.
                RaceItem defaultRaceItem = new RaceItem()
                {
                    ItemType = flag,
                    Name = flag.ToString(),
                    ReceivedTime = receivedTimeI64,
                    SessionId = LorroRixSession.Id
                };
                // Until a start is known, a start item is created only when a flag is mapped and
                // the session is running with a positive start time.
                if (LorroRixRaceStart == null)
                {
                    // first data for session race start
                    if (flag != ItemType.Not_Defined)
                    {
                        // All four checks must pass. A missing or non-positive start time, or a
                        // session that is not running, leaves the start unknown, and the message
                        // still returns true.
                        if (sessionStatusVal.SessionStartTime != null)
                        {
                            if (sessionStatusVal.SessionStartTime.Value > 0)
                            {
                                if (sessionStatusVal.IsSessionRunning != null)
                                {
                                    if (sessionStatusVal.IsSessionRunning.Value)
                                    {
                                        this._isSessionRunning = sessionStatusVal.IsSessionRunning.Value;
                                        // This is the only call that memorizes the time offset.
                                        // The start passing becomes the session date, so race time
                                        // 0 lines up with it.
                                        long passingTime = ConvertPassing(sessionStatusVal.SessionStartTime.Value, true);
                                        defaultRaceItem.ItemType = ItemType.RaceStart;
                                        defaultRaceItem.Name = ItemType.RaceStart.ToString();
                                        defaultRaceItem.PassingTime = passingTime;
                                        defaultRaceItem.RaceTime = 0;
                                        // For example, a converted start of 1700000000000000
                                        // becomes the date, so a lap ending at 1700000090000000
                                        // gets race time 90000.
                                        this._sessionInfo.Date = passingTime;
                                        this._sessionInfo.ReceivedTimeUtc = receivedTimeI64;
                                        // Setting the start sends all later status messages to the
                                        // branch below.
                                        LorroRixRaceStart = defaultRaceItem;

                                        _fifos.AddRaceItem(new List<RaceItem>() { defaultRaceItem });
                                    }
                                }
                            }
                        }
                    }
                }
                else if (this._sessionInfo != null)
                {
                    // After the start, messages without a usable flag time are ignored entirely.
                    long passingTime = sessionStatusVal.CurrentFlagTime != null ? this.ConvertPassing(sessionStatusVal.CurrentFlagTime.Value) : -1;
                    if (passingTime <= 0)
                    {
                        return false;
                    }

                    if (!String.IsNullOrEmpty(sessionStatusVal.CurrentFlag))
                    {
                        // A message is raised only when the running state actually changes. The
                        // first message after start is compared with the value stored at start.
                        if (sessionStatusVal.IsSessionRunning != null && (this._isSessionRunning != sessionStatusVal.IsSessionRunning))
                        {
                            // This holds the running state just received. The stop-time text is
                            // therefore used only when the session is running again and a stop
                            // time over 0 is reported.
                            bool oldSessionRunning = sessionStatusVal.IsSessionRunning.Value;
                            this._isSessionRunning = sessionStatusVal.IsSessionRunning.Value;
                            // raise a message for session race time changed.
                            string raceMsg = String.Empty;
                            if (oldSessionRunning)
                            {
                                if (sessionStatusVal.StoppedSeconds != null && sessionStatusVal.StoppedSeconds.Value > 0)
                                {
                                    // For example, a restart after 120 stopped seconds gives "Race
                                    // status change: running  = True. Total session stop time =
                                    // 120 s.", with two spaces before the equals sign.
                                    raceMsg = $"Race status change: running  = {_isSessionRunning}. Total session stop time = {sessionStatusVal.StoppedSeconds.Value} s.";
                                }
                            }
                            if (String.IsNullOrEmpty(raceMsg))
                            {
                                raceMsg = $"Race status change: running  = {_isSessionRunning}.";
                            }
                            RaceMessage raceMessage = new RaceMessage()
                            {
                                Message = raceMsg,
                                PassingTime = passingTime,
                                RaceTime = ComputeRaceTime(passingTime),
                                ReceivedTime = receivedTimeI64,
                                SessionId = _lorroRixSession.Id
                            };
                            // The running-state message is queued on its own, before any stop-time
                            // item.
                            _fifos.AddRaceMessage(new RaceMessage[] { raceMessage });

                            // add a race item with elapsed time to compute better race time ( session restart issues)
                            if (sessionStatusVal.StoppedSeconds != null)
                            {
                                if (sessionStatusVal.StoppedSeconds.Value > 0)
                                {
                                    // The item carries the total stop time under the mapped flag
                                    // type, at the same passing as the message.
                                    RaceItem ri = new RaceItem()
                                    {
                                        ItemType = flag,
                                        Name = flag.ToString(),
                                        SessionId = LorroRixSession.Id,
                                        TotalStoppedTime = sessionStatusVal.StoppedSeconds.Value,
                                        PassingTime = passingTime,
                                        RaceTime = ComputeRaceTime(passingTime),
                                        ReceivedTime = receivedTimeI64
                                    };

                                    _fifos.AddRaceItem(new List<RaceItem>() { ri });
                                }
                            }
                        }
                    }

                    // CheckeredFlag is added while the session is finished, unless the current flag
                    // already maps to CheckeredFlag.
                    if (sessionStatusVal.IsFinished && defaultRaceItem.ItemType != ItemType.CheckeredFlag)
                    {
                        // A CheckeredFlag item is queued for each such status message while the
                        // session is finished.
                        RaceItem ri = new RaceItem()
                        {
                            ItemType = ItemType.CheckeredFlag,
                            Name = ItemType.CheckeredFlag.ToString(),
                            SessionId = LorroRixSession.Id,
                            PassingTime = passingTime,
                            RaceTime = ComputeRaceTime(passingTime),
                            ReceivedTime = receivedTimeI64
                        };

                        _fifos.AddRaceItem(new List<RaceItem>() { ri });
                    }

                    // Closing the session reuses the flag item and turns it into RaceFinished at the flag
                    // time.
                    if (sessionStatusVal.IsClosed)
                    {
                        // In this branch the item has not been queued before, so changing it in
                        // place makes RaceFinished the only record built from it.
                        defaultRaceItem.ItemType = ItemType.RaceFinished;
                        defaultRaceItem.Name = ItemType.RaceFinished.ToString();
                        defaultRaceItem.PassingTime = passingTime;
                        defaultRaceItem.RaceTime = ComputeRaceTime(passingTime);

                        _fifos.AddRaceItem(new List<RaceItem>() { defaultRaceItem });
                    }
                }
            }

            // Returns true also when the message was read but produced no record.
            return true;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    private bool HandleRaceControlMessage(DateTime receivedTimeUtc, JToken raceMessages)
    {
        if (raceMessages == null || !this.HasSession)
        {
            return false;
        }

        try
        {
            var raceMsgs = raceMessages.ToObject<RaceControlMessages>();
            if (!raceMsgs.IsNullOrEmpty())
            {
                // One receive stamp is shared by every message in the batch.
                long receivedTimeI64 = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);
                List<RaceMessage> raceMessagesLst = new List<RaceMessage>();

                foreach (var raceMsgPart in raceMsgs)
                {
                    RaceControlMessage raceMsg = raceMsgPart.Value;
                    // Blank texts are skipped.
                    if (!String.IsNullOrWhiteSpace(raceMsg?.Text))
                    {
                        // Race control message keys are the feed times. Messages whose converted
                        // time is not positive are dropped.
                        long passingTime = ConvertPassing(raceMsgPart.Key);
                        if (passingTime > 0)
                        {
                            // The message text is kept as sent. Only the time fields are
                            // converted.
                            RaceMessage raceMessage = new RaceMessage()
                            {
                                Message = raceMsg.Text,
                                PassingTime = passingTime,
                                RaceTime = ComputeRaceTime(passingTime),
                                SessionId = _lorroRixSession.Id,
                                ReceivedTime = receivedTimeI64
                            };
                            raceMessagesLst.Add(raceMessage);
                        }
                    }
                }

                if (!raceMessagesLst.IsNullOrEmpty())
                {
                    // All kept messages are queued in one batch.
                    _fifos.AddRaceMessage(raceMessagesLst);
                }
            }

            return true;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    private bool HandleAnalysisLaps(DateTime receivedTimeUtc, JToken jToken)
    {
        if (jToken == null || !this.HasSession)
        {
            return false;
        }

        try
        {
            // The root maps a car number to that car's group of laps.
            var tAnaRoot = jToken.ToObject<TimingAnalysisLapsRoot>();
            if (tAnaRoot?.Values == null)
            {
                return false;
            }
            foreach (var tana in tAnaRoot)
            {
                bool participantOnError = false;
                // A missing participant, or "0", marks update mode. The dictionary key is then
                // used as the car number.
                if (String.IsNullOrEmpty(tana.Value?.Participant) || tana.Value.Participant == "0")
                {
                    if (String.IsNullOrEmpty(tana.Key))
                    {
                        continue;
                    }

                    // The key is written into the entry itself, so a held and replayed entry still
                    // carries the car number.
                    tana.Value.Participant = tana.Key;
                    participantOnError = true;
                }
                // The update flag lets lap and sector numbers of 0 fall back to their dictionary
                // keys.
                ConvertTimingAnalysisLaps(receivedTimeUtc, tana.Value, participantOnError);
            }
            return true;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    /// <summary>
    /// Builds lap, sector, top speed, loop and section records for one car's lap group, and queues
    /// them by kind after the loop. It runs both for live messages and for replays from
    /// MapsChanged. When the car is still unknown, the whole group is held instead.
    /// </summary>
    private void ConvertTimingAnalysisLaps(DateTime receivedTimeUtc, TimingAnalysisLaps analysisLap, bool updateModeDetected = false)
    {
        try
        {
            // A null entry, or one with no laps, is ignored and is not held back.
            if (analysisLap == null || analysisLap.Laps.IsNullOrEmpty() || analysisLap.Laps.Values.IsNullOrEmpty())
            {
                return;
            }

            // Every record built from this group shares this receive stamp.
            var receivedTimeI64 = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);
            string carNumber = analysisLap.Participant.ToString();
            if (_fifos.MapCars.TryGetValue(carNumber, out LorroRix.ObjectData.Car car))
            {
                List<LapTime> lapTimes = new List<LapTime>();
                List<InterTime> interTimes = new List<InterTime>();
                List<InterTime> xtraTimes = new List<InterTime>();
                List<SpeedAc> speedAcs = new List<SpeedAc>();
                List<InOutTime> inOutTimes = new List<InOutTime>();

                long carId = car.Id;
                // Laps are handled in ascending lap number, so the lap finders and the last-lap
                // saver end on the highest lap of the message.
                foreach (KeyValuePair<int, TimingAnalysisLapsLap> lp in analysisLap.Laps.OrderBy(x => x.Key))
                {
                    if (lp.Value != null)
                    {
                        TimingAnalysisLapsLap analysisLapLap = lp.Value;
                        // In update mode the lap number can be 0. The dictionary key then supplies
                        // it.
                        if (updateModeDetected && analysisLapLap.LapNum == 0)
                        {
                            analysisLapLap.LapNum = lp.Key;
                        }
                        // Driver update messages rewrite the driver of an already stored lap. They
                        // may also carry normal lap data, which is handled below.
                        if (analysisLapLap.IsDriverUpdateTrame())
                        {
                            // it's a special driver update mode => this message is different from default mode.
                            ConvertToUpdateDriver(analysisLapLap, car);
                        }
                        // Laps without a number or a start time produce no record.
                        if (analysisLapLap.LapNum > 0 && analysisLapLap.StartTime != 0)
                        {
                            // A lap ends at start plus duration. For example, start 50000 and time
                            // 90000 give a passing of 140000 before the offset.
                            long passingTime = ConvertPassing(analysisLapLap.StartTime + analysisLapLap.Time);
                            // The lap finders must be updated before sectors, pits, loops and GPS
                            // ask for a lap by timestamp, or those lookups return no lap.
                            _lapNumberFinderByPassingTime.UpdateLapNumber(carId, analysisLapLap.LapNum, passingTime);
                            // The receive-time finder gets the same lap, so GPS received around
                            // now is placed on it.
                            _lapNumberFinderByReceivedTimeUtc.UpdateLapNumber(carId, analysisLapLap.LapNum, receivedTimeI64);
                            _lastLapTimeSaver.SetLastLap(carId, passingTime, analysisLapLap.LapNum, analysisLapLap.Time);
                            // A new lap clears the saved X2 passings so the X2 chain restarts from
                            // the lap line.
                            _lastX2TimeSaver.ClearLast(carId, analysisLapLap.LapNum);

                            long driverId = -1;
                            string driverGuid;
                            // The driver lookup is two steps: "car_driverNumber" gives the name,
                            // then "car_name" gives the database id. The result stays -1 when
                            // either step fails.
                            if (_mappingTables.MapDriverProviderId.TryGetValue((analysisLap.Participant + "_" + analysisLapLap.Driver), out driverGuid))
                            {
                                if (!String.IsNullOrEmpty(driverGuid))
                                {
                                    _fifos.MapDrivers.TryGetValue(analysisLap.Participant + "_" + driverGuid, out driverId);
                                }
                            }

                            // Plain laps are Out. Laps with pit in or pit out become In
                            // or Out, marked not to be displayed.
                            LapType lapType = LapType.Out;
                            // FL is the default time type. Any pit-in or pit-out mark makes it
                            // FLBox.
                            TimeType timeType = TimeType.FL;
                            if (analysisLapLap.PitIn != null)
                            {
                                timeType = TimeType.FLBox;
                                lapType = LapType.In;
                            }
                            else if (analysisLapLap.PitOut != null)
                            {
                                timeType = TimeType.FLBox;
                                lapType = LapType.Out;
                            }
                            // Laptime is the feed lap duration, and PassingTime is the converted
                            // lap end.
                            LapTime lapTime = new LapTime()
                            {
                                CarId = carId,
                                DriverId = driverId,
                                IsUsed = true,
                                LapNumber = analysisLapLap.LapNum,
                                Laptime = analysisLapLap.Time,
                                PassingTime = passingTime,
                                RaceTime = ComputeRaceTime(passingTime),
                                SessionId = _lorroRixSession.Id,
                                TimeType = timeType,
                                LapType = lapType,
                                ReceivedTime = receivedTimeI64
                            };
                            lapTimes.Add(lapTime);

                            // inters
                            if (!analysisLapLap.Sectors.IsNullOrEmpty())
                            {
                                // Sector passing times add up each sector time from the lap start.
                                // With a start of 1000 and sectors of 30000 and 32000, the
                                // passings are at 31000 and 63000 before ConvertPassing.
                                double tcumulEstimated = 0.0;
                                foreach (KeyValuePair<string, TimingAnalysisLapsSectors> sector in analysisLapLap.Sectors.OrderBy(x => x.Key))
                                {
                                    // A missing or non-positive sector clears interTimes, the list
                                    // built for the whole message, and skips the remaining sectors
                                    // of this lap.
                                    if (sector.Value == null || sector.Value.Time <= 0)
                                    {
                                        _internalLogger.Warn($"Analysis.Lap.Sectors error: Participant {carNumber} invalid sector detected. All sectors ignored on lap {analysisLapLap.LapNum}");
                                        interTimes?.Clear();
                                        break;
                                    }

                                    // In update mode, sector numbers can arrive as 0. The
                                    // dictionary key, when numeric, is used instead.
                                    if (updateModeDetected && sector.Value.Number <= 0 && !string.IsNullOrEmpty(sector.Key))
                                    {
                                        if (int.TryParse(sector.Key, out int deduceNumber))
                                        {
                                             sector.Value.Number = deduceNumber;
                                        }
                                    }
                                    // A sector number with no MapTime entry also clears the
                                    // collected inter times, because it cannot be given a time
                                    // type.
                                    if (!_mappingTables.MapTime.TryGetValue(sector.Value.Number, out TimeType timeTp))
                                    {
                                        _internalLogger.Warn($"Analysis.Lap.Sectors error: Participant {carNumber} invalid sector type detected. All sectors ignored on lap {analysisLapLap.LapNum}");
                                        interTimes?.Clear();
                                        break;
                                    }

                                    tcumulEstimated += sector.Value.Time;
                                    long passingTimeSector = ConvertPassing(analysisLapLap.StartTime + (long)tcumulEstimated);
                                    // Each sector record carries its own duration and the
                                    // converted cumulative passing.
                                    InterTime interTime = new InterTime()
                                    {
                                        CarId = carId,
                                        IntermediaryTime = sector.Value.Time,
                                        LapNumber = analysisLapLap.LapNum,
                                        PassingTime = passingTimeSector,
                                        RaceTime = ComputeRaceTime(passingTimeSector),
                                        SessionId = _lorroRixSession.Id,
                                        TimeType = timeTp,
                                        ReceivedTime = receivedTimeI64
                                    };
                                    interTimes.Add(interTime);
                                }
                            }

                            // top speed
                            if (analysisLapLap.TopSpeed > 0.0)
                            {
                                // The lap's top speed is stamped at the lap end, the same passing
                                // as the lap record.
                                long passingTimeTopSpeed = ConvertPassing(analysisLapLap.StartTime + analysisLapLap.Time);
                                SpeedAc speedAc = new SpeedAc()
                                {
                                    CarId = carId,
                                    LapNumber = analysisLapLap.LapNum,
                                    SpeedAcType = SpeedType.VMax,
                                    SpeedAcInfo = (float)analysisLapLap.TopSpeed,
                                    SessionId = _lorroRixSession.Id,
                                    PassingTime = passingTimeTopSpeed,
                                    RaceTime = ComputeRaceTime(passingTimeTopSpeed),
                                    ReceivedTime = receivedTimeI64
                                };
                                speedAcs.Add(speedAc);
                            }

                            // handle loop sectors and sections on 1 lap detection
                            if (!_firstAnalysisLapHandledByParticipant.Contains(carNumber))
                            {
                                // loops
                                if (!analysisLapLap.LoopSectors.IsNullOrEmpty())
                                {
                                    if (this._mappingTables.HasMapLoop)
                                    {
                                        int mapLoopFinishCount = _mappingTables.MapLoopCount;
                                        foreach (TimingAnalysisLapsLoopSectors loopSector in analysisLapLap.LoopSectors.Values)
                                        {
                                            if (loopSector != null)
                                            {
                                                // The loop numbered MapLoopCount is renumbered 0 so
                                                // it hits the finish-line entry of MapLoop.
                                                if (loopSector.Number == mapLoopFinishCount)
                                                {
                                                    loopSector.Number = 0;
                                                }
                                                // The loop number is looked up as text, like the
                                                // index strings of the track info mapping.
                                                TimeType timeTp = TimeType.Not_Defined;
                                                if (_mappingTables.MapLoop.TryGetValue(loopSector.Number.ToString(), out timeTp))
                                                {
                                                    // Loop passings use the loop's own day time, not the
                                                    // lap start.
                                                    long passingTimeLoopSector = ConvertPassing(loopSector.DayTime);
                                                    InterTime interTime = new InterTime()
                                                    {
                                                        CarId = carId,
                                                        IntermediaryTime = loopSector.Time,
                                                        LapNumber = analysisLapLap.LapNum,
                                                        PassingTime = passingTimeLoopSector,
                                                        RaceTime = ComputeRaceTime(passingTimeLoopSector),
                                                        SessionId = _lorroRixSession.Id,
                                                        TimeType = timeTp,
                                                        ReceivedTime = receivedTimeI64
                                                    };
                                                    xtraTimes.Add(interTime);
                                                }
                                            }
                                        }
                                    }
                                }
                                // extra sections
                                var hasExtraSection = this._mappingTables.MapExtraSection.Count > 0;
                                if(!analysisLapLap.Sections.IsNullOrEmpty() && hasExtraSection)
                                {
                                    foreach (TimingAnalysisLapsSections extraSection in analysisLapLap.Sections.Values)
                                    {
                                        if (!string.IsNullOrWhiteSpace(extraSection?.Name))
                                        {
                                            if (_mappingTables.MapExtraSection.TryGetValue(extraSection.Name, out (TimeType, SpeedType) tType))
                                            {
                                                // The speed record and the time record of a section
                                                // share its converted day time as passing.
                                                long passingTimeExtraSector = ConvertPassing(extraSection.DayTime);
                                                if (extraSection.Speed > 0)
                                                {
                                                    var speedAcX = new SpeedAc()
                                                    {
                                                        CarId = carId,
                                                        LapNumber = analysisLapLap.LapNum,
                                                        SpeedAcType = tType.Item2,
                                                        SpeedAcInfo = (float)extraSection.Speed,
                                                        SessionId = _lorroRixSession.Id,
                                                        PassingTime = passingTimeExtraSector,
                                                        RaceTime = ComputeRaceTime(passingTimeExtraSector),
                                                        ReceivedTime = receivedTimeI64
                                                    };
                                                    speedAcs.Add(speedAcX);
                                                }
                                                if (extraSection.Time > 0)
                                                {
                                                    var extraXtraTime = new InterTime()
                                                    {
                                                        CarId = carId,
                                                        SessionId = LorroRixSession.Id,
                                                        TimeType = tType.Item1,
                                                        IntermediaryTime = extraSection.Time,
                                                        PassingTime = passingTimeExtraSector,
                                                        RaceTime = ComputeRaceTime(passingTimeExtraSector),
                                                        LapNumber = analysisLapLap.LapNum,
                                                        ReceivedTime = receivedTimeI64,
                                                    };
                                                    xtraTimes.Add(extraXtraTime);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Laps are queued before the sector, loop, section, speed and pit records of the
                // same message.
                if (!lapTimes.IsNullOrEmpty())
                {
                    _fifos.AddLapTime(lapTimes);
                }
                if (!interTimes.IsNullOrEmpty())
                {
                    _fifos.AddInterTime(interTimes);
                }
                if (!xtraTimes.IsNullOrEmpty())
                {
                    _fifos.AddInterTime(xtraTimes);
                }
                if (!speedAcs.IsNullOrEmpty())
                {
                    _fifos.AddSpeedAc(speedAcs);
                }
                if (!inOutTimes.IsNullOrEmpty())
                {
                    _fifos.AddInOutTime(inOutTimes);
                }

                // Added after every record of this message is queued, so all laps in the first
                // batch get loop and section times.
                _firstAnalysisLapHandledByParticipant.Add(carNumber);
            }
            else
            {
                // The car is unknown yet, so the whole message is kept and replayed by MapsChanged
                // once the car is added.
                _tempFifo.AddAnalysisLaps(receivedTimeUtc, analysisLap);
            }
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
        }
    }

    /// <summary>
    /// Reassigns the driver of a stored lap. This does nothing when the driver cannot be resolved,
    /// the lap is not stored yet, or the driver is already the same.
    /// </summary>
    private void ConvertToUpdateDriver(TimingAnalysisLapsLap lp, LorroRix.ObjectData.Car car)
    {
        if (lp == null)
        {
            return;
        }

        long driverId = -1;
        string driverGuid;
        // The lookup follows the same two steps as the lap path, but starts from the Car's number.
        if (_mappingTables.MapDriverProviderId.TryGetValue((car.CarNumber + "_" + lp.Driver), out driverGuid))
        {
            if (!String.IsNullOrEmpty(driverGuid))
            {
                _fifos.MapDrivers.TryGetValue(car.CarNumber + "_" + driverGuid, out driverId);
            }
        }

        // No update is made unless both lookup steps succeed.
        if (driverId < 0)
            return;

        // The stored lap is read from the model service by car, session and lap number.
        LapTime lapTime = _mdl.SrvTimes.GetLapTimeByCarAndSessionAndLapNumber(car.Id, _lorroRixSession.Id, lp.LapNum);

        if (lapTime == null || lapTime.DriverId == driverId)
        {
            return;
        }

        lapTime.DriverId = driverId;

        // The same LapTime object, now carrying the new driver id, is queued again.
        _fifos.AddLapTime(new LapTime[] { lapTime });
    }

    private bool HandleAnalysisPitIn(DateTime receivedTimeUtc, JToken jToken)
    {
        if (jToken == null || !this.HasSession)
        {
            return false;
        }

        try
        {
            // A null root or one with no values returns true without queuing anything.
            var pitsIn = jToken.ToObject<TimingAnalysisPitInsRoot>();
            if (pitsIn != null && !pitsIn.Values.IsNullOrEmpty())
            {
                List<InOutTime> inOutTimes = new List<InOutTime>();
                // Each car's pits are converted, and all of them are then queued in one batch.
                foreach (var pitInPart in pitsIn.Values)
                {
                    List<InOutTime> inOutTimeLst = ConvertTimingAnalysisPitIns(receivedTimeUtc, pitInPart);
                    if (!inOutTimeLst.IsNullOrEmpty())
                    {
                        inOutTimes.AddRange(inOutTimeLst);
                    }
                }
                if (!inOutTimes.IsNullOrEmpty())
                {
                    _fifos.AddInOutTime(inOutTimes);
                }
            }

            return true;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    /// <summary>
    /// Returns null on invalid input or error. It returns an empty list when the car was unknown
    /// and the pits were held.
    /// </summary>
    private List<InOutTime> ConvertTimingAnalysisPitIns(DateTime receivedTimeUtc, TimingAnalysisPitIns pitInPart)
    {
        // The list is created first, so an unknown car returns it empty.
        List<InOutTime> inOutTimes = new List<InOutTime>();
        try
        {
            // A missing pit dictionary or an empty participant returns null, and nothing is held.
            if (pitInPart?.Pits?.Values == null || string.IsNullOrEmpty(pitInPart?.Participant))
            {
                return null;
            }

            if (_fifos.MapCars.TryGetValue(pitInPart.Participant.ToString(), out LorroRix.ObjectData.Car car))
            {
                long carId = car.Id;
                var receivedTimeI64 = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);
                // Pits are processed in time order. Null entries sort as time 0 and are skipped.
                foreach (TimingAnalysisPitIn pit in pitInPart.Pits.Values.OrderBy(x => (x != null ? x.Daytime : 0)))
                {
                    if (pit != null)
                    {
                        // Pits with a day time of 0 are skipped.
                        if (pit.Daytime != 0)
                        {
                            long passingTime = ConvertPassing(pit.Daytime);
                            long driverId = -1;
                            string driverGuid;
                            if (_mappingTables.MapDriverProviderId.TryGetValue((pitInPart.Participant + "_" + pit.Driver), out driverGuid))
                            {
                                if (!String.IsNullOrEmpty(driverGuid))
                                {
                                    _fifos.MapDrivers.TryGetValue(pitInPart.Participant + "_" + driverGuid, out driverId);
                                }
                            }
                            int lapNumber = pit.LapNumber;
                            // With no lap number from the feed, the lap is looked up from the
                            // passing time. Without a lap found, the pit is skipped.
                            if (lapNumber <= 0)
                            {
                                lapNumber = _lapNumberFinderByPassingTime.GetLapNumberFromTimestamp(carId, passingTime);
                                if (lapNumber <= 0)
                                {
                                    continue;
                                }
                            }
                            // Pit-in records carry no duration, so InOut_Time is 0.
                            InOutTime inOutTime = new InOutTime()
                            {
                                CarId = carId,
                                LapNumber = lapNumber,
                                SessionId = _lorroRixSession.Id,
                                TimeType = TimeType.IN,
                                InOut_Time = 0,
                                PassingTime = passingTime,
                                RaceTime = ComputeRaceTime(passingTime),
                                ReceivedTime = receivedTimeI64
                            };
                            inOutTimes.Add(inOutTime);
                        }
                    }
                }
            }
            else
            {
                // The whole group is held. MapsChanged later queues its converted pits directly.
                _tempFifo.AddAnalysisPitInsFifo(receivedTimeUtc, pitInPart);
            }

            return inOutTimes;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return null;
        }
    }

    private bool HandleAnalysisPitOut(DateTime receivedTimeUtc, JToken jToken)
    {
        if (jToken == null || !this.HasSession)
        {
            return false;
        }

        try
        {
            var pitsOut = jToken.ToObject<TimingAnalysisPitOutsRoot>();
            if (pitsOut != null && !pitsOut.Values.IsNullOrEmpty())
            {
                List<InOutTime> inOutTimes = new List<InOutTime>();
                foreach (var pitOutPart in pitsOut.Values)
                {
                    List<InOutTime> inOutTimeLst = ConvertTimingAnalysisPitOuts(receivedTimeUtc, pitOutPart);
                    if (!inOutTimeLst.IsNullOrEmpty())
                    {
                        inOutTimes.AddRange(inOutTimeLst);
                    }
                }
                if (!inOutTimes.IsNullOrEmpty())
                {
                    _fifos.AddInOutTime(inOutTimes);
                }
            }

            return true;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    private List<InOutTime> ConvertTimingAnalysisPitOuts(DateTime receivedTimeUtc, TimingAnalysisPitOuts pitOutPart)
    {
        List<InOutTime> inOutTimes = new List<InOutTime>();
        try
        {
            // Unlike pit-ins, an empty participant string passes this check and is looked up like
            // any car number.
            if (pitOutPart?.Pits?.Values == null || pitOutPart?.Participant == null)
            {
                return null;
            }

            if (_fifos.MapCars.TryGetValue(pitOutPart.Participant, out LorroRix.ObjectData.Car car))
            {
                long carId = car.Id;
                var receivedTimeI64 = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);
                foreach (TimingAnalysisPitOut pit in pitOutPart.Pits.Values.OrderBy(x => (x != null ? x.Daytime : 0)))
                {
                    if (pit != null)
                    {
                        if (pit.Daytime != 0)
                        {
                            long passingTime = ConvertPassing(pit.Daytime);
                            long driverId = -1;
                            string driverGuid;
                            if (_mappingTables.MapDriverProviderId.TryGetValue((pitOutPart.Participant + "_" + pit.Driver), out driverGuid))
                            {
                                if (!String.IsNullOrEmpty(driverGuid))
                                {
                                    _fifos.MapDrivers.TryGetValue(pitOutPart.Participant + "_" + driverGuid, out driverId);
                                }
                            }
                            int lapNumber = pit.LapNumber;
                            if (lapNumber <= 0)
                            {
                                lapNumber = _lapNumberFinderByPassingTime.GetLapNumberFromTimestamp(carId, passingTime);
                                if (lapNumber <= 0)
                                {
                                    continue;
                                }
                            }
                            // Pit-out records carry the feed pit time as InOut_Time.
                            InOutTime inOutTime = new InOutTime()
                            {
                                CarId = carId,
                                LapNumber = lapNumber,
                                SessionId = _lorroRixSession.Id,
                                TimeType = TimeType.OUT,
                                InOut_Time = pit.PitTime,
                                PassingTime = passingTime,
                                RaceTime = ComputeRaceTime(passingTime),
                                ReceivedTime = receivedTimeI64
                            };
                            inOutTimes.Add(inOutTime);
                        }
                    }
                }
            }
            else
            {
                // The whole group is held. MapsChanged later queues its converted pits directly.
                _tempFifo.AddAnalysisPitOutsFifo(receivedTimeUtc, pitOutPart);
            }

            return inOutTimes;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return null;
        }
    }

    private bool HandleLiveEventsSector(DateTime receivedTimeUtc, Newtonsoft.Json.Linq.JToken jToken)
    {
        if (jToken == null || !this.HasSession)
        {
            return false;
        }

        try
        {
            var liveEnTimingSector = jToken.ToObject<TimingLiveEventsSector>();
            // Sector times of 1 ms or less are ignored.
            if (liveEnTimingSector != null && liveEnTimingSector.Time > 1)
            {
                // The converter's result becomes the handler's result.
                return ConvertTimingLiveEventsSector(receivedTimeUtc, liveEnTimingSector);
            }

            return true;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    private bool ConvertTimingLiveEventsSector(DateTime receivedTimeUtc, TimingLiveEventsSector liveEnTimingSector)
    {
        // Replays call this directly, so the time is checked again here. A 1 ms sector passes this
        // check, though the live handler skips it.
        if (liveEnTimingSector == null || liveEnTimingSector.Time <= 0)
        {
            return false;
        }

        try
        {
            // The time is converted before the car check. A held sector keeps its raw feed object
            // and is converted again when replayed.
            long passingTime = ConvertPassing(liveEnTimingSector.Daytime);
            if (_fifos.MapCars.TryGetValue(liveEnTimingSector.Participant, out LorroRix.ObjectData.Car car))
            {
                long carId = car.Id;
                // Sectors are dropped, and not held back, when no lap is known yet for that time.
                int lapNumber = _lapNumberFinderByPassingTime.GetLapNumberFromTimestamp(carId, passingTime);
                if (lapNumber <= 0)
                {
                    return false;
                }

                long driverId = -1;
                string driverGuid;
                if (_mappingTables.MapDriverProviderId.TryGetValue((liveEnTimingSector.Participant + "_" + liveEnTimingSector.Driver), out driverGuid))
                {
                    if (!String.IsNullOrEmpty(driverGuid))
                    {
                        _fifos.MapDrivers.TryGetValue(liveEnTimingSector.Participant + "_" + driverGuid, out driverId);
                    }
                }

                // Only sectors with a MapTime entry are stored. The last lap per car and time type
                // is remembered afterwards.
                if (_mappingTables.MapTime.TryGetValue(liveEnTimingSector.Sector, out TimeType timeTp))
                {
                    // Live sectors carry the driver id, which analysis sectors do not.
                    InterTime interTime = new InterTime()
                    {
                        CarId = carId,
                        SessionId = LorroRixSession.Id,
                        TimeType = timeTp,
                        IntermediaryTime = liveEnTimingSector.Time,
                        PassingTime = passingTime,
                        RaceTime = ComputeRaceTime(passingTime),
                        LapNumber = lapNumber,
                        ReceivedTime = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc),
                        DriverId = driverId
                    };
                    _fifos.AddInterTime(new List<InterTime>() { interTime });

                    Dictionary<TimeType, int> lastInterLapOfCar;
                    if (!_lastInterLaps.TryGetValue(carId, out lastInterLapOfCar))
                    {
                        lastInterLapOfCar = new Dictionary<TimeType, int>();
                        _lastInterLaps[carId] = lastInterLapOfCar;
                    }
                    if (lastInterLapOfCar != null)
                    {
                        // The stored value is the lap number just written to the sector record.
                        lastInterLapOfCar[timeTp] = interTime.LapNumber;
                    }
                }
            }
            else
            {
                // The sector waits in _tempFifo until its car is added.
                _tempFifo.AddTimingLiveEventsSectorFifo(receivedTimeUtc, liveEnTimingSector);
            }

            return true;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    private bool HandleLiveEventsFL(DateTime receivedTimeUtc, JToken jToken)
    {
        if (jToken == null || !this.HasSession)
        {
            return false;
        }

        try
        {
            var liveEnTimingFL = jToken.ToObject<TimingLiveEventsFL>();
            // Lap events need a lap number and a lap time over 1 ms.
            if (liveEnTimingFL != null && liveEnTimingFL.LapNumber > 0 && liveEnTimingFL.LapTime > 1)
            {
                ConvertTimingLiveEventsFL(receivedTimeUtc, liveEnTimingFL);
            }

            return true;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    private void ConvertTimingLiveEventsFL(DateTime receivedTimeUtc, TimingLiveEventsFL liveEventsFL)
    {
        if (liveEventsFL == null)
        {
            return;
        }

        try
        {
            // The feed day time becomes the lap passing and the key used for the lap finder.
            long passingTime = ConvertPassing(liveEventsFL.Daytime);
            if (_fifos.MapCars.TryGetValue(liveEventsFL.Participant, out LorroRix.ObjectData.Car car))
            {
                long carId = car.Id;

                long driverId = -1;
                string driverGuid;
                if (_mappingTables.MapDriverProviderId.TryGetValue((liveEventsFL.Participant + "_" + liveEventsFL.Driver), out driverGuid))
                {
                    if (!String.IsNullOrEmpty(driverGuid))
                    {
                        _fifos.MapDrivers.TryGetValue(liveEventsFL.Participant + "_" + driverGuid, out driverId);
                    }
                }

                // RaceTime is the feed elapsed time, not a value computed from the session date.
                LapTime lapTime = new LapTime()
                {
                    CarId = carId,
                    DriverId = driverId,
                    IsUsed = true,
                    LapNumber = liveEventsFL.LapNumber,
                    Laptime = liveEventsFL.LapTime,
                    PassingTime = passingTime,
                    RaceTime = liveEventsFL.ElapsedTime,
                    SessionId = _lorroRixSession.Id,
                    TimeType = TimeType.FL,
                    LapType = LapType.Out,
                    ReceivedTime = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc)
                };
                _fifos.AddLapTime(new List<LapTime>() { lapTime });
                // Live laps feed the lap finders the same way as analysis laps, so later sectors
                // and pits resolve their lap.
                _lapNumberFinderByPassingTime.UpdateLapNumber(carId, liveEventsFL.LapNumber, lapTime.PassingTime);
                _lapNumberFinderByReceivedTimeUtc.UpdateLapNumber(carId, liveEventsFL.LapNumber, lapTime.ReceivedTime);
                _lastLapTimeSaver.SetLastLap(carId, lapTime.PassingTime, liveEventsFL.LapNumber, lapTime.Laptime);
                // The X2 chain restarts from this lap line, as it does for analysis laps.
                _lastX2TimeSaver.ClearLast(carId, liveEventsFL.LapNumber);
            }
            else
            {
                _tempFifo.AddTimingLiveEventsFLFifo(receivedTimeUtc, liveEventsFL);
            }
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
        }
    }

    private bool HandleLiveEventsFlag(DateTime receivedTimeUtc, JToken jToken)
    {
        if (jToken == null || !this.HasSession)
        {
            return false;
        }

        try
        {
            var liveEnTimingFlag = jToken.ToObject<TimingLiveEventsFlag>();
            if (liveEnTimingFlag != null)
            {
                ItemType itemType = ItemType.Not_Defined;
                this._mappingTables.MapRaceItem.TryGetValue(liveEnTimingFlag.Type, out itemType);
                if (itemType == ItemType.Not_Defined)
                {
                    return false;
                }

                long passingTime = ConvertPassing(liveEnTimingFlag.Daytime);
                // The raw feed type is used as the item name, and the sector rule matches the
                // session flags: 0 is stored as null.
                RaceItem raceItem = new RaceItem()
                {
                    ItemType = itemType,
                    Name = liveEnTimingFlag.Type,
                    PassingTime = passingTime,
                    RaceTime = ComputeRaceTime(passingTime),
                    SectorId = liveEnTimingFlag.Sector == 0 ? null : liveEnTimingFlag.Sector.ToString(),
                    SessionId = LorroRixSession.Id,
                    ReceivedTime = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc)
                };

                _fifos.AddRaceItem(new List<RaceItem>() { raceItem });
            }

            return true;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    private bool HandleLiveEventsPitIn(DateTime receivedTimeUtc, JToken jToken)
    {
        if (jToken == null || !this.HasSession)
        {
            return false;
        }

        try
        {
            var pitsIn = jToken.ToObject<TimingLiveEventsPitIn>();
            if (pitsIn != null)
            {
                // The converter's result becomes the handler's result.
                return ConvertTimingLiveEventsPitIn(receivedTimeUtc, pitsIn);
            }
            return true;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    private bool ConvertTimingLiveEventsPitIn(DateTime receivedTimeUtc, TimingLiveEventsPitIn pitIn)
    {
        if (pitIn == null)
        {
            return false;
        }

        try
        {
            // The time is converted before the car check. A held pit is converted again on replay.
            long passingTime = ConvertPassing(pitIn.Daytime);
            if (_fifos.MapCars.TryGetValue(pitIn.Participant, out LorroRix.ObjectData.Car car))
            {
                long carId = car.Id;
                // A pit passing that cannot be placed on a known lap is dropped.
                int lapNumber = _lapNumberFinderByPassingTime.GetLapNumberFromTimestamp(carId, passingTime);
                if (lapNumber <= 0)
                {
                    return false;
                }

                // Pit-in records carry no duration, so InOut_Time is 0.
                InOutTime inOutTime = new InOutTime()
                {
                    CarId = carId,
                    LapNumber = lapNumber,
                    SessionId = _lorroRixSession.Id,
                    TimeType = TimeType.IN,
                    InOut_Time = 0,
                    PassingTime = passingTime,
                    RaceTime = ComputeRaceTime(passingTime),
                    ReceivedTime = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc)
                };
                _fifos.AddInOutTime(new List<InOutTime>() { inOutTime });
            }
            else
            {
                // The pit waits in _tempFifo until its car is added.
                _tempFifo.AddTimingLiveEventsPitInFifo(receivedTimeUtc, pitIn);
            }

            return true;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    private bool HandleLiveEventsPitOut(DateTime receivedTimeUtc, JToken jToken)
    {
        if (jToken == null || !this.HasSession)
        {
            return false;
        }

        try
        {
            var pitOut = jToken.ToObject<TimingLiveEventsPitOut>();
            if (pitOut != null)
            {
                return ConvertTimingLiveEventsPitOut(receivedTimeUtc, pitOut);
            }

            return true;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    private bool ConvertTimingLiveEventsPitOut(DateTime receivedTimeUtc, TimingLiveEventsPitOut pitOut)
    {
        if (pitOut == null)
        {
            return false;
        }

        try
        {
            long passingTime = ConvertPassing(pitOut.Daytime);
            if (_fifos.MapCars.TryGetValue(pitOut.Participant, out LorroRix.ObjectData.Car car))
            {
                long carId = car.Id;
                int lapNumber = _lapNumberFinderByPassingTime.GetLapNumberFromTimestamp(carId, passingTime);
                if (lapNumber <= 0)
                {
                    return false;
                }

                // The pit time from the feed becomes InOut_Time.
                InOutTime inOutTime = new InOutTime()
                {
                    CarId = carId,
                    LapNumber = lapNumber,
                    SessionId = _lorroRixSession.Id,
                    TimeType = TimeType.OUT,
                    InOut_Time = pitOut.PitTime,
                    PassingTime = passingTime,
                    RaceTime = ComputeRaceTime(passingTime),
                    ReceivedTime = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc)
                };
                _fifos.AddInOutTime(new List<InOutTime>() { inOutTime });
            }
            else
            {
                // The pit waits in _tempFifo until its car is added.
                _tempFifo.AddTimingLiveEventsPitOutFifo(receivedTimeUtc, pitOut);
            }

            return true;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    private bool HandleLiveEventsSection(DateTime receivedTimeUtc, JToken jToken)
    {
        if (jToken == null || !this.HasSession)
        {
            return false;
        }

        try
        {
            var liveEventTSection = jToken.ToObject<TimingLiveEventsSection>();
            if (liveEventTSection != null)
            {
                return ConvertTimingLiveEventsSection(receivedTimeUtc, liveEventTSection);
            }
            return true;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    private bool HandleLiveEventsTopSpeed(DateTime receivedTimeUtc, JToken jToken)
    {
        if (jToken == null || !this.HasSession)
        {
            return false;
        }

        try
        {
            var evTopSpeed = jToken.ToObject<TimingLiveEventsTopSpeed>();
            if (evTopSpeed != null)
            {
                return ConvertTimingLiveEventsTopSpeed(receivedTimeUtc, evTopSpeed);
            }
            return true;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    private bool ConvertTimingLiveEventsSection(DateTime receivedTimeUtc, TimingLiveEventsSection section)
    {
        if (section == null)
        {
            return false;
        }

        try
        {
            // The time is converted before the car check. A held section is converted again on
            // replay.
            long passingTime = ConvertPassing(section.Daytime);
            if (_fifos.MapCars.TryGetValue(section.Participant, out LorroRix.ObjectData.Car car))
            {
                long carId = car.Id;
                var receivedTimeI64 = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);

                long driverId = -1;
                string driverGuid;
                if (_mappingTables.MapDriverProviderId.TryGetValue((section.Participant + "_" + section.Driver), out driverGuid))
                {
                    if (!String.IsNullOrEmpty(driverGuid))
                    {
                        _fifos.MapDrivers.TryGetValue(section.Participant + "_" + driverGuid, out driverId);
                    }
                }

                // The lap is checked before the mapping, so a section on an unknown lap is dropped
                // even when its name is mapped.
                int lapNumber = _lapNumberFinderByPassingTime.GetLapNumberFromTimestamp(carId, passingTime);
                if (lapNumber <= 0)
                {
                    return false;
                }

                // Sections without a mapping are dropped after the lap check.
                if (!_mappingTables.MapExtraSection.TryGetValue(section.Name, out (TimeType, SpeedType) tType))
                {
                    return false;
                }

                // Speed and time are each optional. A section can give either record or both.
                if (section.Speed != null && section.Speed > 0.0)
                {
                    SpeedAc speedAc = new SpeedAc()
                    {
                        CarId = carId,
                        LapNumber = lapNumber,
                        SpeedAcType = tType.Item2,
                        SpeedAcInfo = (float)section.Speed.Value,
                        SessionId = _lorroRixSession.Id,
                        PassingTime = passingTime,
                        RaceTime = ComputeRaceTime(passingTime),
                        ReceivedTime = receivedTimeI64
                    };
                    _fifos.AddSpeedAc(new List<SpeedAc>() { speedAc });
                }

                if(section.Time != null && section.Time > 0)
                {
                    InterTime interTime = new InterTime()
                    {
                        CarId = carId,
                        SessionId = LorroRixSession.Id,
                        TimeType = tType.Item1,
                        IntermediaryTime = section.Time.Value,
                        PassingTime = passingTime,
                        RaceTime = ComputeRaceTime(passingTime),
                        LapNumber = lapNumber,
                        ReceivedTime = receivedTimeI64,
                        DriverId = driverId
                    };

                    _fifos.AddInterTime(new List<InterTime>() { interTime });
                }
            }
            else
            {
                // The section waits in _tempFifo until its car is added.
                _tempFifo.AddTimingLiveEventsSectionFifo(receivedTimeUtc, section);
            }
            return true;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    private bool ConvertTimingLiveEventsTopSpeed(DateTime receivedTimeUtc, TimingLiveEventsTopSpeed speed)
    {
        if (speed == null)
        {
            return false;
        }

        try
        {
            long passingTime = ConvertPassing(speed.Daytime);
            if (_fifos.MapCars.TryGetValue(speed.Participant, out LorroRix.ObjectData.Car car))
            {
                long carId = car.Id;
                long driverId = -1;
                string driverGuid;
                if (_mappingTables.MapDriverProviderId.TryGetValue((speed.Participant + "_" + speed.Driver), out driverGuid))
                {
                    if (!String.IsNullOrEmpty(driverGuid))
                    {
                        _fifos.MapDrivers.TryGetValue(speed.Participant + "_" + driverGuid, out driverId);
                    }
                }

                int lapNumber = _lapNumberFinderByPassingTime.GetLapNumberFromTimestamp(carId, passingTime);
                if (lapNumber <= 0)
                {
                    return false;
                }

                // Only positive top speeds are stored, as the best trip speed.
                if (speed.Speed > 0.0)
                {
                    // The speed is stored as a float, under VMax, at the converted day time.
                    SpeedAc speedAc = new SpeedAc()
                    {
                        CarId = carId,
                        LapNumber = lapNumber,
                        SpeedAcType = SpeedType.VMax,
                        SpeedAcInfo = (float)speed.Speed,
                        SessionId = _lorroRixSession.Id,
                        PassingTime = passingTime,
                        RaceTime = ComputeRaceTime(passingTime),
                        ReceivedTime = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc)
                    };
                    _fifos.AddSpeedAc(new List<SpeedAc>() { speedAc });
                }
            }
            else
            {
                // The speed waits in _tempFifo until its car is added.
                _tempFifo.AddTimingLiveEventsTopSpeedFifo(receivedTimeUtc, speed);
            }

            return true;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    private bool HandleRGps(DateTime receivedTimeUtc, JToken jToken)
    {
        // GPS is read only when the configuration is an AlKamelV2Config.
        if (!_useRealGps)
        {
            // Returns true so that skipping GPS is not treated as a failure.
            return true;
        }

        if (!this.HasSession)
        {
            return true;
        }

        // The shared GPS path checks the token and the session again.
        return HandleGpsOrRGps(receivedTimeUtc, jToken);
    }

    private bool HandleGpsOrRGps(DateTime receivedTimeUtc, JToken jToken)
    {
        if (jToken == null || !this.HasSession)
        {
            return false;
        }

        try
        {
            // The dictionary maps a car number to its position.
            var rGpsDic = jToken.ToObject<RGpsDictionary>();
            if (rGpsDic != null)
            {
                List<Gps> gpsList = new List<Gps>();
                var receivedTimeI64 = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);
                foreach (var rgpsCar in rGpsDic)
                {
                    if (rgpsCar.Value == null)
                    {
                        continue;
                    }

                    // A 0,0 position is treated as no fix and is not stored or held.
                    if (!(rgpsCar.Value.Lat == 0 && rgpsCar.Value.Lon == 0))
                    {
                        if (_fifos.MapCars.TryGetValue(rgpsCar.Key, out LorroRix.ObjectData.Car car))
                        {
                            long carId = car.Id;
                            // Safety cars get lap -1. Other cars get the lap from the receive
                            // time, since GPS has no feed passing time.
                            int nextLapNumber = car.IsSafetyCar ? -1 : _lapNumberFinderByReceivedTimeUtc.GetLapNumberFromTimestamp(carId, receivedTimeI64);
                            gpsList.Add(new Gps()
                            {
                                CarId = carId,
                                Latitude = rgpsCar.Value.Lat / 1e6,
                                Longitude = rgpsCar.Value.Lon / 1e6,
                                InstantRefLatitude = GpsRefPointError.InstantRefLatitude,
                                InstantRefLongitude = GpsRefPointError.InstantRefLongitude,
                                SessionId = this.LorroRixSession.Id,
                                LapNumber = nextLapNumber,
                                ReceiveTime = receivedTimeI64
                            });
                        }
                        else
                        {
                            // The receive time is kept with the held position, so the lap is
                            // looked up at that time when it is replayed.
                            RGpsTemp rgpsTemp = new RGpsTemp(rgpsCar.Value, receivedTimeI64);
                            _tempFifo.AddRGpsFifo(new KeyValuePair<string, RGpsTemp>(rgpsCar.Key, rgpsTemp));
                        }
                    }
                }
                // All positions of known cars in the message are queued in one batch.
                if (!gpsList.IsNullOrEmpty())
                {
                    _fifos.AddGps(gpsList);
                }
            }

            return true;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    /// <summary>
    /// Held positions for cars that are still unknown give null and are dropped on replay.
    /// </summary>
    private Gps ConvertRgpsTemp(KeyValuePair<string, RGpsTemp> rgps)
    {
        if (rgps.Value == null)
        {
            return null;
        }

        try
        {
            if (_fifos.MapCars.TryGetValue(rgps.Key, out LorroRix.ObjectData.Car car))
            {
                long carId = car.Id;
                RGpsTemp rgpsCar = rgps.Value;
                // The receive time stored when the position was held is used both for the lap
                // lookup and as the record's receive time.
                long receivedTime = rgpsCar.ReceiveTime;
                int nextLapNumber = car.IsSafetyCar ? -1 : _lapNumberFinderByReceivedTimeUtc.GetLapNumberFromTimestamp(carId, receivedTime);
                return new Gps()
                {
                    CarId = carId,
                    Latitude = rgpsCar.Lat / 1e6,
                    Longitude = rgpsCar.Lon / 1e6,
                    SessionId = this.LorroRixSession.Id,
                    LapNumber = nextLapNumber,
                    ReceiveTime = receivedTime
                };
            }

            return null;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return null;
        }
    }

    private bool HandleTelemEvent(DateTime receivedTimeUtc, JToken jToken)
    {
        if (jToken == null || !this.HasSession)
        {
            return false;
        }

        try
        {
            // The dictionary maps a car number to its telemetry event.
            var telemEvents = jToken.ToObject<TelemEventDictionary>();
            if (telemEvents != null)
            {
                List<InOutTime> inOutTimes = new List<InOutTime>();
                foreach (var telemEvent in telemEvents)
                {
                    InOutTime inOutTime = ConvertTelemEvents(receivedTimeUtc, telemEvent);
                    if (inOutTime != null)
                    {
                        inOutTimes.Add(inOutTime);
                    }
                }
                if (!inOutTimes.IsNullOrEmpty())
                {
                    // The list is added directly to the InOutTimes collection of _fifos.
                    _fifos.InOutTimes.Add(inOutTimes);
                }
            }

            return true;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    private InOutTime ConvertTelemEvents(DateTime receivedTimeUtc, KeyValuePair<string, TelemEvent> telemEvent)
    {
        try
        {
            if (telemEvent.Value == null)
            {
                return null;
            }

            if (_fifos.MapCars.TryGetValue(telemEvent.Key, out LorroRix.ObjectData.Car car))
            {
                long carId = car.Id;
                TelemEvent telemCar = telemEvent.Value;
                // The feed day time gives both the passing time and the lap lookup key.
                long passingTime = ConvertPassing(telemCar.Daytime);
                // Telemetry events are dropped when no lap is known at their time.
                int lapNumber = _lapNumberFinderByPassingTime.GetLapNumberFromTimestamp(carId, passingTime);
                if (lapNumber <= 0)
                {
                    return null;
                }

                TimeType timeType;
                // Only power modes set in the configuration produce a record, and the mode value
                // is stored as InOut_Time.
                if (!this._powerModesMap.TryGetValue(telemCar.PowerMode, out timeType))
                {
                    return null;
                }

                return new InOutTime()
                {
                    CarId = carId,
                    LapNumber = lapNumber,
                    SessionId = this._lorroRixSession.Id,
                    TimeType = timeType,
                    InOut_Time = telemCar.PowerMode,
                    PassingTime = passingTime,
                    RaceTime = ComputeRaceTime(passingTime),
                    ReceivedTime = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc)
                };
            }
            else
            {
                // The event waits in _tempFifo. Returning null keeps the caller from queuing
                // anything now.
                _tempFifo.AddTelemEventFifo(receivedTimeUtc, telemEvent);
                return null;
            }
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return null;
        }
    }

    private bool HandleWeather(DateTime receivedTimeUtc, JToken jToken)
    {
        if (jToken == null || !this.HasSession)
        {
            return false;
        }

        try
        {
            return true;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    private bool HandleLiveEventsLoop(DateTime receivedTimeUtc, JToken jToken)
    {
        if (jToken == null || !this.HasSession)
        {
            return false;
        }

        try
        {
            // A null event also returns false.
            var liveEvLoop = jToken.ToObject<TimingLiveEventsLoop>();
            // Loop 0 is ignored. Events for unknown cars are dropped rather than held.
            if (liveEvLoop == null || liveEvLoop.Loop == 0)
            {
                return false;
            }

            if (!_fifos.MapCars.TryGetValue(liveEvLoop.Participant, out LorroRix.ObjectData.Car car))
            {
                return false;
            }

            long carId = car.Id;
            // The passing is converted only after the car is known, since unknown cars are not
            // held.
            long passingTime = ConvertPassing(liveEvLoop.Daytime);
            int lapNumber = _lapNumberFinderByPassingTime.GetLapNumberFromTimestamp(carId, passingTime);
            if (lapNumber <= 0)
            {
                return false;
            }

            // Live loop numbers use the same string keys as the track info mapping.
            if (!_mappingTables.MapLoop.TryGetValue(liveEvLoop.Loop.ToString(), out TimeType timeType))
            {
                return false;
            }

            long driverId = -1;
            string driverGuid;
            if (_mappingTables.MapDriverProviderId.TryGetValue((liveEvLoop.Participant + "_" + liveEvLoop.Driver), out driverGuid))
            {
                if (!String.IsNullOrEmpty(driverGuid))
                {
                    _fifos.MapDrivers.TryGetValue(liveEvLoop.Participant + "_" + driverGuid, out driverId);
                }
            }

            // IntermediaryTime is the accumulated time the feed reports at the loop.
            InterTime interTime = new InterTime()
            {
                CarId = carId,
                LapNumber = lapNumber,
                SessionId = this._lorroRixSession.Id,
                TimeType = timeType,
                IntermediaryTime = liveEvLoop.AccumTime,
                PassingTime = passingTime,
                RaceTime = ComputeRaceTime(passingTime),
                ReceivedTime = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc),
                DriverId = driverId
            };
            _fifos.AddInterTime(new InterTime[] { interTime });
            return true;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    private bool HandleX2SpeedAndAcc(DateTime receivedTimeUtc, JToken jToken)
    {
        if (jToken == null || !this.HasSession)
        {
            return false;
        }

        try
        {
            var x2LoopAcc = jToken.ToObject<TimingX2LoopSpeedAndAcc>();
            // Passings without a loop name or a positive day time are rejected.
            if (x2LoopAcc == null || String.IsNullOrEmpty(x2LoopAcc.Loop) || x2LoopAcc.DayTime <= 0)
            {
                return false;
            }

            if (!_fifos.MapCars.TryGetValue(x2LoopAcc.Participant, out LorroRix.ObjectData.Car car))
            {
                // Returning true for an unknown car drops the passing. It is not held back, unlike
                // most other events.
                return true;
            }

            long carId = car.Id;
            long passingTime = ConvertPassing(x2LoopAcc.DayTime);
            int lapNumber = _lapNumberFinderByPassingTime.GetLapNumberFromTimestamp(carId, passingTime);
            if (lapNumber <= 0)
            {
                return false;
            }

            TimeType timeTpX2;
            // The loop name picks the X2 time type. An unmapped loop is rejected after the lap
            // check.
            if (!_mappingTables.X2Time.TryGetValue(x2LoopAcc.Loop, out timeTpX2))
            {
                return false;
            }

            // Save this passing first so that GetNextX2TimeByTimeType and later messages can pair
            // with it.
            _lastX2TimeSaver.SetX2Time(carId, passingTime, lapNumber, timeTpX2);
            bool moreX2 = true;
            do
            {
                // A zero previous passing means no reference was found, which the stop test below
                // reads.
                long previousPassingTime = 0;
                // The step before X2 is the lap line. For later X2 types, the previous step is the
                // enum value one below, so this only works while the X2 time types stay
                // consecutive in the enum.
                TimeType previousTimeType = timeTpX2 == TimeType.L1 ? TimeType.FL : (TimeType)((int)timeTpX2 - 1);
                if (previousTimeType == TimeType.FL)
                {
                    // For the first X2 type, the lap-line passing saved by the last lap is the
                    // reference.
                    previousPassingTime = _lastLapTimeSaver.GetLastLapPassingTime(carId, passingTime);
                }
                else
                {
                    LastX2TimeSaverItem lastX2 = _lastX2TimeSaver.GetX2TimeByTimeType(carId, previousTimeType);
                    if (lastX2 != null)
                    {
                        previousPassingTime = lastX2.PassingTime;
                        // The type of the saved item is kept, and the adjacency test below
                        // compares it.
                        previousTimeType = lastX2.TimeType;
                    }
                }

                // Stop the chain in three cases: no previous passing exists (except for the first
                // X2 on lap 0 or 1), a lap reference is paired with anything other than X2, or the
                // two X2 types are not adjacent in the enum.
                if (previousPassingTime <= 0 && ((lapNumber > 1) || (lapNumber <= 1 && timeTpX2 != TimeType.L1))
                    || previousTimeType == TimeType.FL && timeTpX2 != TimeType.L1
                    || previousTimeType != TimeType.FL && Math.Abs((int)previousTimeType - (int)timeTpX2) != 1)
                {
                    // For example, an X2 passing on lap 3 with no saved previous passing stops
                    // here. No interval is emitted, but its own passing is already saved for later
                    // pairing.
                    break;
                }

                // The interval is reported as an absolute difference in milliseconds. For example,
                // a lap line at 100000 and X2 at 100800 gives 800.
                long diffPassingTime = Math.Abs(passingTime - previousPassingTime);
                // An X2 passing more than 1000 ms after the lap line is taken to start the next
                // lap. With the lap line at 100000 and X2 at 101500, the difference is 1500, so no
                // interval is emitted and the chain restarts on lapNumber + 1.
                if (diffPassingTime > 1000 && timeTpX2 == TimeType.L1)
                {
                    lapNumber++;
                    // Clear the saved X2 passings for the new lap before storing this one, so a
                    // later pairing cannot reach back into the previous lap.
                    _lastX2TimeSaver.ClearLast(carId, lapNumber);
                    // The passing is saved again under the new lap, so the next X2 type can pair
                    // with it.
                    _lastX2TimeSaver.SetX2Time(carId, passingTime, lapNumber, timeTpX2);
                }
                else
                {
                    // The interval is filed under the later X2 type, at its passing time.
                    InterTime interTime = new InterTime()
                    {
                        CarId = carId,
                        LapNumber = lapNumber,
                        SessionId = this._lorroRixSession.Id,
                        TimeType = timeTpX2,
                        IntermediaryTime = diffPassingTime,
                        PassingTime = passingTime,
                        RaceTime = ComputeRaceTime(passingTime),
                        ReceivedTime = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc)
                    };
                    // Each interval is queued as soon as it is built.
                    _fifos.AddInterTime(new InterTime[] { interTime });
                }

                // Later X2 passings that arrived before this one are chained here, so out-of-order
                // loops still get their intervals.
                LastX2TimeSaverItem nextX2 = _lastX2TimeSaver.GetNextX2TimeByTimeType(carId, timeTpX2);
                moreX2 = nextX2 != null;
                if (moreX2)
                {
                    // Stop if the next saved type is not strictly higher, or the loop would
                    // repeat.
                    if (timeTpX2 >= nextX2.TimeType)
                    {
                        break;
                    }

                    // The next saved X2 becomes the current one, and the loop pairs it with the
                    // passing just handled.
                    timeTpX2 = nextX2.TimeType;
                    passingTime = nextX2.PassingTime;
                }
            } while (moreX2);

            return true;
        }
        catch (Exception exc)
        {
            _internalLogger.Error(exc.Message);
            return false;
        }
    }

    #endregion

    /// <summary>
    /// Matching is by substring without case, and "race" is tested first. A type containing both
    /// "race" and "qualif" therefore maps to Race.
    /// </summary>
    private SessionType GetSessionType(string sesType)
    {
        if (string.IsNullOrWhiteSpace(sesType))
        {
            return SessionType.Not_Defined;
        }

        // For example, "Race 2" gives Race.
        if (sesType.Contains("race", StringComparison.InvariantCultureIgnoreCase)) 
        {
            return SessionType.Race;
        }
        else if (sesType.Contains("qualif", StringComparison.InvariantCultureIgnoreCase))
        {
            return SessionType.Qualification;
        }
        else if (sesType.Contains("practice", StringComparison.InvariantCultureIgnoreCase)
            || sesType.Contains("warmup", StringComparison.InvariantCultureIgnoreCase) 
            || sesType.Contains("free", StringComparison.InvariantCultureIgnoreCase))
        {
            return SessionType.Practice;
        }
        else
        {
            // Types without any of these words, such as "Test", give Not_Defined.
            return SessionType.Not_Defined;
        }
    }
}
