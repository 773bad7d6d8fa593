/*
 * Converts lines from a timing server into race data for the program's model. Subclasses pass
 * single raw lines to HandleMessage, or a startup batch to CheckMandatoryMessages. Each line is
 * split into a type, an identifier and a JSON body, and "DATA" lines are deserialized by
 * identifier and passed to one handler per message kind. The handlers share the active event and
 * session, two time offsets, the lap-number finder, the set of utility vehicles and the mapping
 * tables. They push laps, sector times, speeds, pit times, race items and race-control messages
 * into the FIFO store, and send cars to the data-stream service. The event has to be handled
 * before the session, because the session's start time needs the server UTC offset, and
 * competitors have to exist before laps or pit events for them can be matched to a car.
 */
using Atom.Core;
using Newtonsoft.Json;
using NLog;
using LorroRix.DataStream.Impl.TslTimingOfficial.DataModel;
using LorroRix.IService;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Driver = LorroRix.ObjectData.Driver;
using Session = LorroRix.ObjectData.Session;

namespace LorroRix.DataStream.Impl.TslTimingOfficial
{
    public abstract class TslTimingOfficialBase : IAutoSessionSupported
    {
        /// <summary>
        /// Model access, used here only to save the session once it gets its external id from the
        /// server.
        /// </summary>
        protected readonly ILorroRixModel _mdl;

        /// <summary>
        /// Receives each car built by HandleActiveCompetitor. If it is null, that call throws, and
        /// the competitor update is only logged as a warning.
        /// </summary>
        protected IServiceDataStreamBase _srvDataStreamBase;
        /// <summary>
        /// Every handler catches its own exceptions and writes them here as warnings or errors, so
        /// a bad message never stops the stream.
        /// </summary>
        protected ILogger _internalLogger;
        /// <summary>
        /// Shared output store: MapCars and MapDrivers turn provider ids into cars and drivers, the
        /// Add* methods take the produced items, and AutoSessionObject reports a newly detected
        /// session.
        /// </summary>
        protected FifoDataStream _fifos;
        /// <summary>
        /// Lookup tables filled by the handlers, such as sectors, speed traps and current drivers,
        /// and read by them, such as race item states, flags and session types.
        /// </summary>
        protected TslTimingOfficialMappingTables _mappingTables;
        protected volatile bool _stopping;

        // Error management used to verify if the server can send back an error response
        protected bool _hasError;
        protected string _errorMsg;

        /// <summary>
        /// Current connection status, passed unchanged in the status event raised when the session
        /// id changes.
        /// </summary>
        protected volatile DataStreamStatus _status;
        /// <summary>
        /// Receive time of the last valid Ping, in Unix epoch milliseconds.
        /// </summary>
        protected long _lastPingReceived;

        /// <summary>
        /// Item types that never become a race item from the session state. RaceStart is produced
        /// separately as the session's start item.
        /// </summary>
        private readonly IEnumerable<ItemType> _itemTypeIgnoreList = new[] { ItemType.RaceStart, ItemType.Not_Defined, ItemType.Finalclassification };
        /// <summary>
        /// Serializes the two entry points, so handlers never run at the same time on the shared
        /// state below.
        /// </summary>
        private object _handleMessageSyncLock = new object();

#pragma warning disable SA1401 // Fields should be private
        /// <summary>
        /// Both are set only by their handlers, and HasSession requires both, which decides whether
        /// CheckMandatoryMessages passes data lines on.
        /// </summary>
        private DataModel.ActiveSession _sessionInfo;
        private DataModel.ActiveEvent _eventInfo;
#pragma warning restore SA1401 // Fields should be private

        /// <summary>
        /// Records, per car, lap numbers with their passing times. It is filled by HandleLap and
        /// HandleResult, and PitIn and PitOut use it to find the lap of a pit event.
        /// </summary>
        private LapNumberFinder _lapNumberFinder = new LapNumberFinder();
        /// <summary>
        /// Provider ids of utility vehicles. Data for these ids has no car, and it is dropped
        /// without the usual warning.
        /// </summary>
        private HashSet<long> _safetyCarList = new HashSet<long>();

        private Session _lorroRixSession;
        private Event _lorroRixEvent;

        /// <summary>
        /// Case-insensitive table from message identifier to the type the JSON is deserialized into
        /// and the handler that receives it.
        /// </summary>
        private Dictionary<string, (Type, Action<DateTime, object>)> _jsonConvertToModel;

        /// <summary>
        /// Server UTC offset in milliseconds, from ActiveEvent.UTCOffset divided by 1000.
        /// ConvertPassing subtracts it after scaling server timestamps down by 1000.
        /// </summary>
        private long _serverTimeOffset;
        private bool _convertPassingTimeToTimeOfTheDay;
        /// <summary>
        /// Time-of-day shift that is set once by the first memorizing ConvertPassing call. It stays
        /// 0 until then, and 0 means not yet set.
        /// </summary>
        private long _passingTimeToTimeOfTheDayOffset;

        /// <summary>
        /// Set at most once, and only when the receive time is 12 hours or more ahead of the
        /// session's actual start. Receive-time based items then subtract it so that they line up
        /// with server time.
        /// </summary>
        private long? _receivedTimeOffset;
        private Guid _instanceId;

        /// <summary>
        /// Only stores its arguments and builds the dispatch table. _fifos and _srvDataStreamBase
        /// are not set here, and handlers that use them need them in place before messages arrive.
        /// </summary>
        protected TslTimingOfficialBase(IDataStreamConfig config, Event ev, Session session, RaceItem raceStart, bool convertPassingTimeToTimeOfTheDay, Guid instanceId, ILorroRixModel mdl)
        {
            _mdl = mdl;
            _instanceId = instanceId;
            Config = config;

            _lorroRixEvent = ev;
            _lorroRixSession = session;
            LorroRixRaceStart = raceStart;
            _convertPassingTimeToTimeOfTheDay = convertPassingTimeToTimeOfTheDay;
            _mappingTables = new TslTimingOfficialMappingTables();
            _internalLogger = NLog.LogManager.GetLogger("DataStreamImpl");
            _serverTimeOffset = 0;
            // "Session" and "ActiveSession" share one handler, and so do "Competitor" and
            // "ActiveCompetitor". Each handler casts the object itself and treats a failed cast as
            // invalid input.
            _jsonConvertToModel = new Dictionary<string, (Type, Action<DateTime, object>)>(StringComparer.InvariantCultureIgnoreCase)
    {
        { "AuthResult", (typeof(DataModel.AuthResult), HandleAuthResult) },
        { "ActiveEvent", (typeof(DataModel.ActiveEvent), HandleActiveEvent) },
        { "Session", (typeof(DataModel.Session), HandleActiveSession) },
        { "ActiveSession", (typeof(DataModel.ActiveSession), HandleActiveSession) },
        { "Competitor", (typeof(DataModel.Competitor), HandleActiveCompetitor) },
        { "ActiveCompetitor", (typeof(DataModel.ActiveCompetitor), HandleActiveCompetitor) },
        { "Flag", (typeof(DataModel.Flag), HandleFlag) },
        { "Inter", (typeof(DataModel.Inter), HandleInter) },
        { "Lap", (typeof(DataModel.Lap), HandleLap) },
        { "Ping", (typeof(DataModel.Ping), HandlePing) },
        { "PitIn", (typeof(DataModel.PitIn), HandlePitIn) },
        { "PitOut", (typeof(DataModel.PitOut), HandlePitOut) },
        { "RCMsg", (typeof(DataModel.RCMsg), HandleRCMsg) },
        { "Result", (typeof(DataModel.Result), HandleResult) },
        { "Sector", (typeof(DataModel.Sector), HandleSector) }
    };
        }

        /// <summary>
        /// Gets every non-empty raw line with its carriage returns removed, before any parsing.
        /// </summary>
        protected abstract void LogMessage(DateTime receiveDateTime, string msg);

        /// <summary>
        /// Raised when the server reports a session id other than the stored one, with a message
        /// saying that streaming is stopping.
        /// </summary>
        protected abstract void OnCxStatusChanged(DataStreamStatusEventArgs args);

        /// <summary>
        /// Used by CheckMandatoryMessages to queue the batch's data lines once a session exists.
        /// The handling of the queued lines is left to the subclass.
        /// </summary>
        protected abstract void EnqueueMessage(string message, DateTime timestamp);

        public Session LorroRixSession
        {
            get { return _lorroRixSession; }
        }

        public Event LorroRixEvent
        {
            get { return _lorroRixEvent; }
        }

        /// <summary>
        /// Either given to the constructor or created by the first start-capable session state.
        /// Once set, its passing time overrides the session's ActualStart on every later session
        /// update.
        /// </summary>
        public RaceItem LorroRixRaceStart
        {
            get;
            set;
        }

        /// <summary>
        /// True only after both a valid ActiveEvent and an accepted ActiveSession have been
        /// handled.
        /// </summary>
        public bool HasSession
        {
            get
            {
                return _sessionInfo != null && _eventInfo != null;
            }
        }

        public IDataStreamConfig Config
        {
            get;
            set;
        }

        public bool ConvertPassingTimeToTimeOfTheDay
        {
            get
            {
                return _convertPassingTimeToTimeOfTheDay;
            }
        }

        /// <summary>
        /// Always true. Because of this, HandleActiveSession's auto-session check reduces to
        /// IsSessionAutoEnabled.
        /// </summary>
        public bool IsSessionAutoSupported
        {
            get
            {
                return true;
            }
        }

        public bool IsSessionAutoEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Case-insensitive substring matched against the new session's Series. A blank filter
        /// accepts any series.
        /// </summary>
        public string SessionAutoFilter
        {
            get;
            set;
        }

        public Guid InstanceId
        {
            get
            {
                return _instanceId;
            }
        }

        /// <summary>
        /// Only messages whose type is exactly "DATA" (case-sensitive) are parsed. Other types are
        /// ignored, and exceptions are logged rather than thrown.
        /// </summary>
        public void OnReceiveMessage(DateTime receivedTimeUtc, string msgType, object msg)
        {
            if (string.IsNullOrEmpty(msgType) || msg == null)
            {
                return;
            }

            var tslMsg = (TslMessage)msg;

            try
            {
                switch (msgType)
                {
                    case "DATA":
                        ParseJson(receivedTimeUtc, tslMsg);

                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("OnReceiveMessage error : " + ex.Message);
            }
        }

        /// <summary>
        /// Entry point for one live line. It is ignored when the type, identifier or JSON part is
        /// empty after extraction.
        /// </summary>
        protected void HandleMessage(string srvMessage, DateTime utcTimeStamp)
        {
            lock (_handleMessageSyncLock)
            {
                _errorMsg = null;
                _hasError = false;
                if (string.IsNullOrEmpty(srvMessage))
                {
                    return;
                }

                LogMessage(utcTimeStamp, srvMessage.Replace("\r", string.Empty));

                // Splits the line into MsgType, MsgIdentifier and Json. All three must be present
                // for the line to go on.
                var tslMsg = TslTimingOfficialHelper.ExtractMessageCodeAndJson(srvMessage);
                if (string.IsNullOrEmpty(tslMsg.MsgType) || string.IsNullOrEmpty(tslMsg.MsgIdentifier) || string.IsNullOrEmpty(tslMsg.Json))
                {
                    return;
                }

                OnReceiveMessage(utcTimeStamp, tslMsg.MsgType, tslMsg);
            }
        }

        /// <summary>
        /// Handles a startup batch in a fixed order, whatever order the lines arrived in: auth
        /// results first, then the event and session, then sectors, competitors and everything
        /// else.
        /// </summary>
        protected void CheckMandatoryMessages(DateTime receivedTimeUtc, string[] messages)
        {
            if (EnumerableTools.IsNullOrEmpty(messages))
            {
                return;
            }
            
            lock (_handleMessageSyncLock)
            {
                _errorMsg = null;
                _hasError = false;
                var authMsgList = new List<TslMessage>();
                var activeEventMsgList = new List<TslMessage>();
                var sectorList = new List<(int, string)>();
                var sessionList = new List<string>();

                foreach (var message in messages)
                {
                    LogMessage(receivedTimeUtc, message.Replace("\r", string.Empty));

                    var tslMsg = TslTimingOfficialHelper.ExtractMessageCodeAndJson(message);
                    if (string.IsNullOrEmpty(tslMsg.MsgType) || string.IsNullOrEmpty(tslMsg.MsgIdentifier) || string.IsNullOrEmpty(tslMsg.Json))
                    {
                        continue;
                    }

                    // Identifiers are compared case-insensitively, which matches the dispatch
                    // table.
                    if (tslMsg.MsgIdentifier.Equals("AuthResult", StringComparison.InvariantCultureIgnoreCase))
                    {
                        authMsgList.Add(tslMsg);
                    }
                    else if (tslMsg.MsgIdentifier.Equals("ActiveEvent", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Inserting at the front and appending sessions puts every ActiveEvent
                        // ahead of every ActiveSession. The session handler then sees the server
                        // UTC offset set by the event.
                        activeEventMsgList.Insert(0, tslMsg);
                    }
                    else if (tslMsg.MsgIdentifier.Equals("ActiveSession", StringComparison.InvariantCultureIgnoreCase))
                    {
                        activeEventMsgList.Add(tslMsg);
                    }
                    else if (tslMsg.MsgIdentifier.Equals("Sector", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Sectors are tagged 0 and competitors 1. The stable sort below queues all
                        // sectors before all competitors, each group in arrival order. The raw
                        // line is kept because these are queued, not handled here.
                        sectorList.Add((0, message));
                    }
                    else if (tslMsg.MsgIdentifier.Equals("ActiveCompetitor", StringComparison.InvariantCultureIgnoreCase))
                    {
                        sectorList.Add((1, message));
                    }
                    else
                    {
                        sessionList.Add(message);
                    }
                }

                // Auth, event and session lines are handled right away under the lock, so
                // HasSession reflects them before the check below.
                if (authMsgList.Count > 0)
                {
                    foreach (var item in authMsgList)
                    {
                        OnReceiveMessage(receivedTimeUtc, item.MsgType, item);
                    }
                }

                if (activeEventMsgList.Count > 0)
                {
                    foreach (var item in activeEventMsgList)
                    {
                        OnReceiveMessage(receivedTimeUtc, item.MsgType, item);
                    }
                }

                // Without both an event and a session, the sector, competitor and other lines of
                // this batch are dropped and not queued.
                if (this.HasSession)
                {
                    if (sectorList.Count > 0)
                    {
                        foreach (var item in sectorList.OrderBy(x => x.Item1))
                        {
                            if (!string.IsNullOrEmpty(item.Item2))
                            {
                                this.EnqueueMessage(item.Item2, receivedTimeUtc);
                            }
                        }
                    }

                    if (sessionList.Count > 0)
                    {
                        foreach (var item in sessionList)
                        {
                            if (!string.IsNullOrEmpty(item))
                            {
                                this.EnqueueMessage(item, receivedTimeUtc);
                            }
                        }
                    }
                }
            }
        }

        protected byte[] CreateCmdMessage(string command, string identifier, object data)
        {
            try
            {
                if (string.IsNullOrEmpty(command))
                {
                    return null;
                }

                string dataString = null;
                if (data != null)
                {
                    dataString = data.ToString();
                }

                if (string.IsNullOrEmpty(dataString) && data != null)
                {
                    return null;
                }

                if (dataString == null)
                {
                    dataString = string.Empty;
                }

                if (identifier == null)
                {
                    identifier = string.Empty;
                }

                var msg = $"\u000F{command} {identifier} {dataString}{'\r'}";

                return Encoding.UTF8.GetBytes(msg);
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("CreateCmdMessage error : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Identifiers not in the dispatch table are ignored. Deserialization errors are logged,
        /// and the handler is not called.
        /// </summary>
        protected void ParseJson(DateTime receivedTimeUtc, TslMessage tslMsg)
        {
            if (string.IsNullOrEmpty(tslMsg.MsgIdentifier) || string.IsNullOrEmpty(tslMsg.Json))
            {
                return;
            }

            try
            {
                if (!_jsonConvertToModel.TryGetValue(tslMsg.MsgIdentifier, out var type))
                {
                    return;
                }

                var msg = JsonConvert.DeserializeObject(tslMsg.Json, type.Item1);
                if (msg != null && type.Item2 != null)
                {
                    type.Item2.Invoke(receivedTimeUtc, msg);
                }
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("ParseJson error : " + ex.Message);
            }
        }

        /// <summary>
        /// A failed authentication only records the error in _hasError and _errorMsg. The caller
        /// has to read them after HandleMessage or CheckMandatoryMessages returns.
        /// </summary>
        private void HandleAuthResult(DateTime receivedTimeUtc, object obj)
        {
            try
            {
                var authResult = obj as DataModel.AuthResult;
                if (authResult == null)
                {
                    return;
                }

                if (!authResult.Success)
                {
                    _errorMsg = "AuthResult error: Connection to tsl timing server failed";
                    _hasError = true;
                }
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("HandleAuthResult error : " + ex.Message);
            }
        }

        /// <summary>
        /// An event without an ID is ignored entirely. An event with an ID but no UTCOffset keeps
        /// the previous server offset.
        /// </summary>
        private void HandleActiveEvent(DateTime receivedTimeUtc, object obj)
        {
            try
            {
                var activeEvent = obj as ActiveEvent;
                if (activeEvent == null || !activeEvent.ID.HasValue)
                {
                    return;
                }

                if (activeEvent.UTCOffset.HasValue)
                {
                    // For example, a UTCOffset of 3,600,000,000 gives 3,600,000 ms, which is one
                    // hour.
                    _serverTimeOffset = activeEvent.UTCOffset.Value / 1000;
                }

                _eventInfo = activeEvent;
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("HandleActiveEvent error : " + ex.Message);
            }
        }

        /// <summary>
        /// Manage received timestamp.
        /// Manage changes of session.
        /// </summary>
        private void HandleActiveSession(DateTime receivedTimeUtc, object obj)
        {
            string error = "Invalid session object.";
            var activeSession = obj as ActiveSession;
            if (activeSession == null || !activeSession.IsValide(_mappingTables))
            {
                _hasError = true;
                _errorMsg = error;
                _internalLogger.Error(error);
                return ;
            }
            try
            {
                var autoSes = this as IAutoSessionSupported;
                // The cast always succeeds because this class implements the interface, and
                // IsSessionAutoSupported is always true.
                var newAutoSession = autoSes!=null && autoSes.IsSessionAutoEnabled && autoSes.IsSessionAutoSupported;

                // A different session id is only checked when the stored session already has an
                // external id. Otherwise the incoming session is accepted and its id is adopted
                // below.
                if (!string.IsNullOrEmpty(LorroRixSession.ExternalId))
                {
                    if (activeSession.ID != null)
                    {
                        if (LorroRixSession.ExternalId != activeSession.ID.Value.ToString())
                        {
                            if(newAutoSession)
                            {
                                // When auto-session applies and the series passes the filter, the
                                // new session is only reported through AutoSessionObject, and the
                                // stored session stays unchanged. In all other cases a stop status
                                // is raised.
                                if (string.IsNullOrWhiteSpace(SessionAutoFilter) || (!string.IsNullOrWhiteSpace(activeSession.Series) && (!string.IsNullOrWhiteSpace(SessionAutoFilter) && activeSession.Series.Contains(SessionAutoFilter, StringComparison.CurrentCultureIgnoreCase))))
                                {
                                    _fifos.AutoSessionObject.SessionType = GetSessionType(activeSession.Type);
                                    _fifos.AutoSessionObject.SessionName = activeSession.Name;
                                    _fifos.AutoSessionObject.IsNewDataStreamSessionDetected = true;
                                    return;
                                }
                            }

                            OnCxStatusChanged(new DataStreamStatusEventArgs(_status, "End of session Id (" + LorroRixSession.ExternalId + ") detected. Streaming is stopping.", true));
                            return;
                        }
                    }
                }

                // Only a session with the same id, or any session while the external id is empty,
                // reaches this point and becomes the current session.
                _sessionInfo = activeSession;
                _sessionInfo.ServerUtcOffset = _serverTimeOffset;

                // from server time to server localtime or timestamp
                if(activeSession.ActualStart != null)
                {
                    long actualStart = activeSession.ActualStart.Value;
                    if (!_receivedTimeOffset.HasValue)
                    {
                        // Receive time in milliseconds minus the server start time in
                        // milliseconds. For example, a message received 13 hours after the start
                        // gives an offset of 46,800,000, which is kept, while a 2-minute gap gives
                        // 120,000, which is below the 43,200,000 threshold and is discarded.
                        long receivedOffset = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc) - (actualStart / 1000 - _serverTimeOffset);
                        if (receivedOffset >= TimeSpan.FromHours(12).TotalMilliseconds)
                        {
                            _receivedTimeOffset = receivedOffset;
                        }
                    }

                    // Memorizing here anchors the time-of-day shift to the session start, if that
                    // mode is on. The result is scaled back to server units, with the offset added
                    // again, so that ActualStart keeps its original unit.
                    var serverTimezeroMs = this.ConvertPassing(actualStart, true);
                    this._sessionInfo.ActualStart = ( serverTimezeroMs + _serverTimeOffset)*1000;
                }

                if (string.IsNullOrEmpty(LorroRixSession.ExternalId))
                {
                    // The first accepted session gives the stored session its external id, which
                    // is saved. Later sessions with other ids are then detected above.
                    LorroRixSession.ExternalId = _sessionInfo.ID.Value.ToString();
                    _mdl.SrvEventSession.SetSession(LorroRixSession, out string updateError);
                    if (!string.IsNullOrEmpty(updateError))
                    {
                        _internalLogger.Warn("HandleActiveSession updateSession error : " + updateError);
                        _hasError = true;
                        _errorMsg = updateError;
                    }
                }

                // An existing race start replaces the converted start time, so race times stay
                // relative to the recorded start item.
                if (LorroRixRaceStart != null)
                {
                    _sessionInfo.ActualStart = (LorroRixRaceStart.PassingTime + _serverTimeOffset) * 1000;
                }

                CreateRaceItemFromCurrentSession(receivedTimeUtc);
            }            
            catch (Exception ex)
            {
                _internalLogger.Error(ex.Message);
                _hasError = true;
                _errorMsg = ex.Message;
            }
        }

        /// <summary>
        /// Maps the session State to an item type. It emits the start item at most once, plus a
        /// state item dated by receive time. Unknown or empty states produce nothing.
        /// </summary>
        private void CreateRaceItemFromCurrentSession(DateTime receivedTimeUtc)
        {
            try
            {
                if (_sessionInfo != null)
                {
                    if (string.IsNullOrEmpty(_sessionInfo.State))
                    {
                        return;
                    }

                    if (!_mappingTables.MapRaceItem.TryGetValue(_sessionInfo.State, out ItemType itemType))
                    {
                        return;
                    }

                    bool isStart = false;
                    switch (itemType)
                    {
                        case ItemType.RaceStart:
                        case ItemType.ActiveSession:
                        case ItemType.CheckeredFlag:
                        case ItemType.RaceFinished:
                        case ItemType.SafetyCar:
                        case ItemType.SafetyCarDeployed:
                        case ItemType.SafetyCarInThisLap:
                        case ItemType.SafetyCarEnding:
                            // Only these states can create the start item, and only once, while
                            // LorroRixRaceStart is still null. The first such state anchors the
                            // session's race time to zero.
                            isStart = LorroRixRaceStart == null;
                            break;

                        default:
                            break;
                    }

                    long receivedTimeStampUnixEpochMilliseconde = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);

                    var raceItems = new List<RaceItem>();
                    if (isStart)
                    {
                        LorroRixRaceStart = new RaceItem()
                        {
                            SessionId = LorroRixSession.Id,
                            ExternalId = _sessionInfo.ID.ToString(),
                            Name = _sessionInfo.Name,
                            PassingTime = _sessionInfo.ActualStartUtcMilliseconds,
                            RaceTime = 0,
                            ItemType = ItemType.RaceStart,
                            ReceivedTime = receivedTimeStampUnixEpochMilliseconde
                        };

                        raceItems.Add(LorroRixRaceStart);
                    }

                    if (itemType != ItemType.RaceStart && !_itemTypeIgnoreList.Contains(itemType))
                    {
                        // The state item uses the local receive time, shifted by
                        // _receivedTimeOffset when that is set. Scaling it to server units and
                        // back through ConvertPassing gives the same milliseconds, unless the
                        // time-of-day mode is on.
                        long receivedTimeStampZeroOffset = _receivedTimeOffset.HasValue ? receivedTimeStampUnixEpochMilliseconde - _receivedTimeOffset.Value : receivedTimeStampUnixEpochMilliseconde;
                        // For example, with the shifted receive time R and offset O, ((R + O) ×
                        // 1000) / 1000 − O = R.
                        var passingTime = ConvertPassing((receivedTimeStampZeroOffset + _serverTimeOffset) * 1000, false);
                        var raceTime = ComputeRaceTime(passingTime);
                        raceItems.Add(new RaceItem()
                        {
                            SessionId = LorroRixSession.Id,
                            Name = _sessionInfo.State,
                            PassingTime = passingTime,
                            RaceTime = raceTime,
                            ItemType = itemType,
                            ReceivedTime = receivedTimeStampUnixEpochMilliseconde
                        });
                    }

                    if (raceItems.Count > 0)
                    {
                        _fifos.AddRaceItem(raceItems);
                    }
                }
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("CreateRaceItemFromCurrentSession error: " + ex.Message);
            }
        }

        /// <summary>
        /// Sectors need a positive ID and a StartPoint. Valid ones are registered in the mapping
        /// tables, which HandleInter later uses to look up sector and speed trap types.
        /// </summary>
        private void HandleSector(DateTime receivedTimeUtc, object obj)
        {
            var sector = obj as Sector;
            if (sector == null || !sector.ID.HasValue || sector.ID.Value <= 0 || !sector.StartPoint.HasValue)
            {
                _internalLogger.Warn("HandleSector: Invalid sector has been ignored.");
                return;
            }

            try
            {
                _mappingTables.AddSectorOrSpeed(sector);
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("HandleSector error: " + ex.Message);
            }
        }

        /// <summary>
        /// Results only count for the current session, with positive laps and racing time and not
        /// deleted. They seed the lap finder for a car that has no lap timestamp yet.
        /// </summary>
        private void HandleResult(DateTime receivedTimeUtc, object obj)
        {
            var result = obj as DataModel.Result;
            if (result == null || !result.CompetitorID.HasValue || result.CompetitorID.Value <= 0 || (result.Deleted.HasValue && result.Deleted.Value) || !result.SessionID.HasValue || result.SessionID.Value != _sessionInfo.ID || !result.Laps.HasValue || result.Laps.Value <= 0 || !result.RacingTime.HasValue || result.RacingTime.Value <= 0)
            {
                return;
            }

            try
            {
                if (!_fifos.MapCars.TryGetValue(result.CompetitorID.ToString(), out Car car))
                {
                    _internalLogger.Warn($"HandleResult error: Result ignored. Unable to find the car corresponding to competitor ID {result.CompetitorID.Value}.");
                    return;
                }

                if (_lapNumberFinder.GetLastTimestamp(car.Id) == -1)
                {
                    // RacingTime is divided by 1000 and truncated. For example, 125,500,400
                    // becomes 125,500 ms after the start. ComputePassingTime gives -1 when the
                    // session has no positive start time.
                    var passingTime = ComputePassingTime((long)(result.RacingTime.Value / 1000.0));
                    _lapNumberFinder.UpdateLapNumber(car.Id, result.Laps.Value, passingTime);
                }
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("HandleResult error: " + ex.Message);
            }
        }

        /// <summary>
        /// Race-control messages carry no usable timestamp here. They are dated by receive time,
        /// with the same shift and round trip as the session state items.
        /// </summary>
        private void HandleRCMsg(DateTime receivedTimeUtc, object obj)
        {
            var msg = obj as RCMsg;
            if (string.IsNullOrEmpty(msg?.Message))
            {
                return;
            }

            try
            {
                long receivedTimeStampUnixEpochMilliseconde = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);
                long receivedTimeStampOffset = _receivedTimeOffset.HasValue ? receivedTimeStampUnixEpochMilliseconde - _receivedTimeOffset.Value : receivedTimeStampUnixEpochMilliseconde;
                var passingTime = ConvertPassing((receivedTimeStampOffset + _serverTimeOffset) * 1000, false);
                var raceMessage = new RaceMessage()
                {
                    Message = msg.Message,
                    PassingTime = passingTime,
                    RaceTime = ComputeRaceTime(passingTime),
                    SessionId = _lorroRixSession.Id,
                    ReceivedTime = receivedTimeStampUnixEpochMilliseconde
                };
                _fifos.AddRaceMessage(new[] { raceMessage });
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("HandleRCMsg error: " + ex.Message);
            }
        }

        /// <summary>
        /// A pit exit needs a known car, a positive server passing time and a lap number from the
        /// finder. A car with no recorded laps yet therefore has its pit events dropped.
        /// </summary>
        private void HandlePitOut(DateTime receivedTimeUtc, object obj)
        {
            var pitOut = obj as PitOut;
            if (pitOut == null || !pitOut.CompetitorID.HasValue || pitOut.CompetitorID.Value <= 0)
            {
                _internalLogger.Warn("HandlePitOut error: Invalid pitOut has been ignored.");
                return;
            }

            try
            {
                if (!_fifos.MapCars.TryGetValue(pitOut.CompetitorID.ToString(), out Car car))
                {
                    if (!_safetyCarList.Contains(pitOut.CompetitorID.Value))
                    {
                        _internalLogger.Warn($"HandlePitOut error: PitOut ignored. Unable to find the car corresponding to competitor ID {pitOut.CompetitorID.Value}.");
                    }

                    return;
                }

                long passingTime = 0;
                if (pitOut.PassingTime.HasValue && pitOut.PassingTime.Value > 0)
                {
                    passingTime = ConvertPassing(pitOut.PassingTime.Value, true);
                }

                if (passingTime <= 0)
                {
                    _internalLogger.Warn($"HandlePitOut error: PitOut ignored. Unable to find the passingtime for competitir {pitOut.CompetitorID}.");
                    return;
                }

                var lapNumber = _lapNumberFinder.GetLapNumberFromTimestamp(car.Id, passingTime);
                if (lapNumber <= 0)
                {
                    _internalLogger.Warn($"HandlePitOut error: PitOut ignored. Unable to find the corresponding to lap number at passingtime {passingTime}.");
                    return;
                }

                var raceTime = ComputeRaceTime(passingTime);
                long receivedTimeStampUnixEpochMilliseconde = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);
                double inOutTime = 0;
                // PitStopTime takes priority. Otherwise the duration is passing time minus pit-in
                // time, for example (5,000,000 − 2,000,000) / 1000 = 3,000. If both are missing it
                // stays 0.
                if (pitOut.PitStopTime.HasValue && pitOut.PitStopTime.Value > 0)
                {
                    inOutTime = pitOut.PitStopTime.Value / 1000.0;
                }
                else if (pitOut.PitInTime.HasValue && pitOut.PassingTime.HasValue)
                {
                    inOutTime = (pitOut.PassingTime.Value - pitOut.PitInTime.Value) / 1000.0;
                }

                var inOutTimeItem = new InOutTime()
                {
                    CarId = car.Id,
                    LapNumber = lapNumber,
                    SessionId = _lorroRixSession.Id,
                    TimeType = TimeType.OUT,
                    InOut_Time = inOutTime,
                    PassingTime = passingTime,
                    RaceTime = raceTime,
                    ReceivedTime = receivedTimeStampUnixEpochMilliseconde
                };

                _fifos.AddInOutTime(new List<InOutTime>() { inOutTimeItem });
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("HandlePitOut error: " + ex.Message);
            }
        }

        /// <summary>
        /// Same checks as HandlePitOut. A pit entry is recorded with a zero duration and the IN
        /// time type.
        /// </summary>
        private void HandlePitIn(DateTime receivedTimeUtc, object obj)
        {
            var pitIn = obj as PitIn;
            if (pitIn == null || !pitIn.CompetitorID.HasValue || pitIn.CompetitorID.Value <= 0)
            {
                _internalLogger.Warn("HandlePitIn error: Invalid PitIn has been ignored.");
                return;
            }

            try
            {
                if (!_fifos.MapCars.TryGetValue(pitIn.CompetitorID.ToString(), out Car car))
                {
                    if (!_safetyCarList.Contains(pitIn.CompetitorID.Value))
                    {
                        _internalLogger.Warn($"HandlePitIn error: PitIn ignored. Unable to find the car corresponding to competitor ID {pitIn.CompetitorID.Value}.");
                    }

                    return;
                }

                long passingTime = 0;
                if (pitIn.PassingTime.HasValue)
                {
                    if (pitIn.PassingTime.Value > 0)
                    {
                        passingTime = ConvertPassing(pitIn.PassingTime.Value, true);
                    }
                }

                if (passingTime <= 0)
                {
                    _internalLogger.Warn($"HandlePitIn error: PitIn ignored. Unable to find the passingtime for competitor {pitIn.CompetitorID}.");
                    return;
                }

                var lapNumber = _lapNumberFinder.GetLapNumberFromTimestamp(car.Id, passingTime);
                if (lapNumber <= 0)
                {
                    _internalLogger.Warn($"HandlePitIn error: PitIn ignored. Unable to find the corresponding to lap number at passingtime {passingTime}.");
                    return;
                }

                var raceTime = ComputeRaceTime(passingTime);
                long receivedTimeStampUnixEpochMilliseconde = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);

                var inOutTimeItem = new InOutTime()
                {
                    CarId = car.Id,
                    LapNumber = lapNumber,
                    SessionId = _lorroRixSession.Id,
                    TimeType = TimeType.IN,
                    InOut_Time = 0,
                    PassingTime = passingTime,
                    RaceTime = raceTime,
                    ReceivedTime = receivedTimeStampUnixEpochMilliseconde
                };

                _fifos.AddInOutTime(new InOutTime[] { inOutTimeItem });
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("HandlePitIn error: " + ex.Message);
            }
        }

        /// <summary>
        /// Pings without ServerTime are ignored. Otherwise only the local receive time is recorded.
        /// </summary>
        private void HandlePing(DateTime receivedTimeUtc, object obj)
        {
            var ping = obj as DataModel.Ping;
            if (!(obj is DataModel.Ping) || !ping.ServerTime.HasValue)
            {
                return;
            }

            _lastPingReceived = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);
        }

        /// <summary>
        /// Laps need a positive competitor, lap number and lap time. In-pit laps whose sector times
        /// are all missing or non-positive are dropped.
        /// </summary>
        private void HandleLap(DateTime receivedTimeUtc, object obj)
        {
            var lap = obj as Lap;
            if (lap == null || !lap.CompetitorID.HasValue || lap.CompetitorID.Value <= 0 || !lap.LapNum.HasValue || lap.LapNum.Value <= 0 || !lap.LapTime.HasValue || lap.LapTime.Value <= 0)
            {
                _internalLogger.Warn("HandleLap error: Invalid Lap ignored.");
                return;
            }

            if (lap.InPit.HasValue)
            {
                if (lap.InPit.Value)
                {
                    if (EnumerableTools.IsNullOrEmpty(lap.SectorTimes) || lap.SectorTimes.All(x => x == null || x.Time == null || x.Time <= 0))
                    {
                        _internalLogger.Warn($"HandleLap error: InPit Lap with all empty sectors ignored.");
                        return;
                    }
                }
            }

            try
            {
                if (!_fifos.MapCars.TryGetValue(lap.CompetitorID.ToString(), out Car car))
                {
                    if (!_safetyCarList.Contains(lap.CompetitorID.Value))
                    {
                        _internalLogger.Warn($"HandleLap error: Lap ignored. Unable to find the car corresponding to competitor ID {lap.CompetitorID.Value} at lap {lap.LapNum.Value}.");
                    }

                    return;
                }

                long passingTime = 0;
                if (lap.PassingTime.HasValue && lap.PassingTime.Value > 0)
                {
                    // Memorizing here can anchor the time-of-day shift at the first lap, if no
                    // earlier event has done so.
                    passingTime = ConvertPassing(lap.PassingTime.Value, true);
                }

                if (passingTime <= 0)
                {
                    _internalLogger.Warn($"HandleLap error: Lap ignored. Unable to find the passingtime for competitor ID {lap.CompetitorID.Value} at lap {lap.LapNum.Value}.");
                    return;
                }

                long? driverId = null;
                // The competitor's current driver, set by HandleActiveCompetitor, is resolved to a
                // stored driver id. If it is unknown, the lap has no driver.
                if (_mappingTables.MapCurrentDriver.TryGetValue(lap.CompetitorID.Value, out var driverProviderId) && driverProviderId != null)
                {
                    if (_fifos.MapDrivers.TryGetValue(driverProviderId.ToString(), out var id))
                    {
                        driverId = id;
                    }
                }

                var raceTime = ComputeRaceTime(passingTime);
                long receivedTimeStampUnixEpochMilliseconde = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);

                var lapTimeItem = new LapTime()
                {
                    CarId = car.Id,
                    DriverId = driverId,
                    LapNumber = lap.LapNum.Value,
                    PassingTime = passingTime,
                    RaceTime = raceTime,
                    SessionId = _lorroRixSession.Id,
                    Laptime = lap.LapTime.Value / 1000.0,
                    TimeType = TimeType.FL,
                    LapType = LapType.Normal,
                    IsUsed = true,
                    ReceivedTime = receivedTimeStampUnixEpochMilliseconde
                };

                // The lap is stored before the finder is updated, so if storing throws, the finder
                // does not learn this lap number.
                _fifos.AddLapTime(new[] { lapTimeItem });
                _lapNumberFinder.UpdateLapNumber(lapTimeItem.CarId, lapTimeItem.LapNumber, lapTimeItem.PassingTime);
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("HandleLap error: " + ex.Message);
            }
        }

        /// <summary>
        /// One Inter can yield both a sector time and a speed trap reading. Each is checked and
        /// emitted on its own, and sharing the same passing and race time.
        /// </summary>
        private void HandleInter(DateTime receivedTimeUtc, object obj)
        {
            var inter = obj as Inter;
            if (inter == null || !inter.CompetitorID.HasValue || inter.CompetitorID.Value <= 0 || !inter.Lap.HasValue || inter.Lap.Value <= 0)
            {
                _internalLogger.Warn("HandleInter error: Invalid InterTime has been ignored.");
                return;
            }

            try
            {
                if (!_fifos.MapCars.TryGetValue(inter.CompetitorID.ToString(), out Car car))
                {
                    if (!_safetyCarList.Contains(inter.CompetitorID.Value))
                    {
                        _internalLogger.Warn($"HandleInter error: InterTime ignored. Unable to find the car corresponding to competitor ID {inter.CompetitorID.Value}.");
                    }

                    return;
                }

                long passingTime = 0;
                if (inter.PassingTime.HasValue && inter.PassingTime.Value > 0)
                {
                    passingTime = ConvertPassing(inter.PassingTime.Value, true);
                }

                if (passingTime <= 0)
                {
                    _internalLogger.Warn($"HandleInter error: Unable to find the passingtime for sector with ID {inter.SectorID.Value}.");
                    return;
                }

                var raceTime = ComputeRaceTime(passingTime);
                long receivedTimeStampUnixEpochMilliseconde = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);

                if (inter.SectorID.HasValue && inter.SectorID.Value > 0)
                {
                    // The sector must be registered by HandleSector and map to a defined time
                    // type, otherwise the sector time is skipped with a warning.
                    if (!_mappingTables.MapTime.TryGetValue(inter.SectorID.Value, out var timeType) || timeType == TimeType.Not_Defined)
                    {
                        _internalLogger.Warn($"HandleInter error: Unable to find the sector with ID {inter.SectorID.Value}");
                    }
                    else
                    {
                        if (!inter.SectorTime.HasValue || inter.SectorTime.Value <= 0)
                        {
                            _internalLogger.Warn("HandleInter error: Inter time ignored. SectorTime was empty.");
                        }
                        else
                        {
                            var interTimeItem = new InterTime()
                            {
                                CarId = car.Id,
                                LapNumber = inter.Lap.Value,
                                PassingTime = passingTime,
                                RaceTime = raceTime,
                                SessionId = _lorroRixSession.Id,
                                TimeType = timeType,
                                IntermediaryTime = inter.SectorTime.Value / 1000.0,
                                ReceivedTime = receivedTimeStampUnixEpochMilliseconde
                            };

                            _fifos.AddInterTime(new InterTime[] { interTimeItem });
                        }
                    }
                }

                if (!string.IsNullOrEmpty(inter.SpeedTrapID))
                {
                    if (inter.Speed.HasValue)
                    {
                        // speed trap id is a string !!!
                        if( !Int64.TryParse(inter.SpeedTrapID, out long speedSectorID) )
                        {
                            _internalLogger.Warn("HandleInter error: Invalid Speed ignored. Unable to find the speed sector with ID " + inter.SpeedTrapID);
                        }
                        else
                        {
                            if (!_mappingTables.MapSpeed.TryGetValue(speedSectorID, out var speedType) || speedType == SpeedType.Not_Defined)
                            {
                                _internalLogger.Warn("HandleInter error: Invalid Speed ignored. Unable to find the speed sector with ID " + inter.SpeedTrapID);
                            }
                            else
                            {
                                 if (!inter.Speed.HasValue || inter.Speed.Value <= 0)
                                {
                                
                                    _internalLogger.Warn("HandleInter error: Invalid Speed ignored. The speed value was empty.");
                                }
                                else
                                {
                                    var speedAcItem = new SpeedAc()
                                    {
                                        CarId = car.Id,
                                        LapNumber = inter.Lap.Value,
                                        PassingTime = passingTime,
                                        RaceTime = raceTime,
                                        SessionId = _lorroRixSession.Id,
                                        SpeedAcInfo = (float)inter.Speed.Value,
                                        SpeedAcType = speedType,
                                        ReceivedTime = receivedTimeStampUnixEpochMilliseconde
                                    };

                                    _fifos.AddSpeedAc(new SpeedAc[] { speedAcItem });
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("HandleInter error: " + ex.Message);
            }
        }

        /// <summary>
        /// Flags need a type and a positive timestamp. Unmapped types and RaceStart flags are
        /// ignored, because the start item comes from the session state.
        /// </summary>
        private void HandleFlag(DateTime receivedTimeUtc, object obj)
        {
            var flag = obj as Flag;
            if (flag?.FlagType == null || !flag.Timestamp.HasValue || flag.Timestamp.Value <= 0)
            {
                return;
            }

            try
            {
                if (!_mappingTables.FlagType.TryGetValue(flag.FlagType, out var raceType) || raceType == LorroRix.StaticData.ItemType.Not_Defined)
                {
                    return;
                }

                if (raceType != LorroRix.StaticData.ItemType.RaceStart)
                {
                    long passingTime = ConvertPassing(flag.Timestamp.Value, true);
                    var raceTime = ComputeRaceTime(passingTime);
                    long receivedTimeStampUnixEpochMilliseconde = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);
                    var raceItem = new RaceItem()
                    {
                        SessionId = LorroRixSession.Id,
                        Name = flag.FlagType,
                        PassingTime = passingTime,
                        RaceTime = raceTime,
                        ItemType = raceType,
                        ReceivedTime = receivedTimeStampUnixEpochMilliseconde
                    };

                    _fifos.AddRaceItem(new RaceItem[] { raceItem });
                }
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("HandleFlag error: " + ex.Message);
            }
        }

        /// <summary>
        /// Competitors need a positive ID and a non-blank start number. Utility vehicles are only
        /// remembered, so that their later data is dropped without warnings.
        /// </summary>
        private void HandleActiveCompetitor(DateTime receivedTimeUtc, object obj)
        {
            var competitor = obj as ActiveCompetitor;
            if (competitor == null || !competitor.ID.HasValue || competitor.ID.Value <= 0 || string.IsNullOrWhiteSpace(competitor.StartNumber))
            {
                _internalLogger.Warn("HandleActiveCompetitor error: Invalid competitor has been ignored");
                return;
            }

            try
            {
                if (competitor.IsUtilityVehicle.HasValue)
                {
                    if (competitor.IsUtilityVehicle.Value)
                    {
                        _safetyCarList.Add(competitor.ID.Value);
                        return;
                    }
                }

                // isSingleDriver is true only when IsTeam is explicitly false. In that
                // branch the competitor itself acts as the driver, and the team name is built from
                // vehicle and sponsor.
                var isSingleDriver = competitor.IsTeam.HasValue && !competitor.IsTeam.Value;

                var teamName = competitor.TeamName;

                if (!isSingleDriver)
                {
                    if (competitor.CurrentDriver.HasValue)
                    {
                        // For a team, the current driver is mapped only when it is given. A
                        // missing value keeps any earlier mapping.
                        _mappingTables.MapCurrentDriver[competitor.ID.Value] = competitor.CurrentDriver;
                    }
                }
                else
                {
                    // A single driver maps to the competitor's own id. This matches the providerId
                    // of the driver built from the competitor below, so HandleLap can find it.
                    _mappingTables.MapCurrentDriver[competitor.ID.Value] = competitor.ID;
                    teamName = (competitor.Vehicle ?? string.Empty) + " " + (competitor.Sponsor ?? string.Empty);
                }

                Car car = null;
                // An existing car keeps its number and category and only gets the new team name. A
                // new car takes its category from PrimaryClass and SubClass joined by a space.
                if (_fifos.MapCars.TryGetValue(competitor.ID.ToString(), out Car tempCar) && tempCar != null)
                {
                    car = tempCar;
                    car.TeamName = teamName;
                }
                else
                {
                    car = new Car()
                    {
                        CarNumber = competitor.StartNumber,
                        Category = (competitor.PrimaryClass ?? string.Empty) + " " + (competitor.SubClass ?? string.Empty),
                        EventId = _lorroRixEvent.Id,
                        ProviderId = competitor.ID.Value.ToString(),
                        TeamName = teamName,
                        PitPosition = CarPitStopPosition.None
                    };
                }

                List<Driver> drvList = new List<Driver>();

                Action<DataModel.Driver> UpdateDriver = new Action<DataModel.Driver>(drv =>
                {
                    // The three name parts are always joined with single spaces. For example,
                    // FirstName "Ann" and LastName "Lee" with no middle name give "Ann  Lee".
                    string driverName = (drv.FirstName ?? string.Empty) + " " + (drv.MiddleName ?? string.Empty) + " " + (drv.LastName ?? string.Empty);
                    // Without DriverNo, the order is the driver's position among those built so
                    // far in this message, starting at 1.
                    int driverOrder = drv.DriverNo.HasValue ? drv.DriverNo.Value : drvList.Count + 1;
                    string providerId = drv.ID.HasValue ? drv.ID.Value.ToString() : competitor.ID.ToString();

                    string shortName = drv.ShortName;
                    if (string.IsNullOrWhiteSpace(shortName))
                    {
                        // Only a null LastName falls back to FirstName. An empty or blank LastName
                        // leads to a null short name.
                        shortName = (drv.LastName ?? drv.FirstName);
                        if (string.IsNullOrWhiteSpace(shortName))
                        {
                            shortName = null;
                        }
                    }

                    if (!string.IsNullOrEmpty(shortName) && shortName.Length > 3)
                    {
                        // Short names are cut to three characters. For example, "Martinez" becomes
                        // "Mar".
                        shortName = shortName.Substring(0, 3);
                    }

                    // Drivers already on the car are matched by providerId and updated in place.
                    // Their existing short name is kept when it is set.
                    var rcDrv = car.Drivers?.FirstOrDefault(d => d.ProviderId == providerId);
                    if (rcDrv != null)
                    {
                        rcDrv.Name = driverName;
                        rcDrv.Order = driverOrder;
                        rcDrv.Category = drv.Grade;

                        if (string.IsNullOrEmpty(rcDrv.ShortName))
                        {
                            rcDrv.ShortName = shortName;
                        }
                    }
                    else
                    {
                        rcDrv = new Driver()
                        {
                            Name = driverName,
                            ProviderId = providerId,
                            IsUsed = true,
                            Order = driverOrder,
                            Category = drv.Grade,
                            ShortName = shortName
                        };

                        // Only a car that already has a positive id can be linked. A driver of a
                        // new car gets no CarId here.
                        if (car.Id > 0)
                        {
                            rcDrv.CarId = car.Id;
                        }
                    }

                    drvList.Add(rcDrv);

                    _mappingTables.MapDriverProviderId[providerId] = driverName;
                });

                if (!EnumerableTools.IsNullOrEmpty(competitor.Drivers))
                {
                    foreach (var drv in competitor.Drivers)
                    {
                        if (drv != null)
                        {
                            UpdateDriver(drv);
                        }
                    }
                }
                else if (competitor.IsTeam.HasValue)
                {
                    if (!competitor.IsTeam.Value)
                    {
                        var drv = new DataModel.Driver()
                        {
                            FirstName = competitor.FirstName,
                            MiddleName = competitor.MiddleName,
                            LastName = competitor.LastName,
                            Grade = competitor.Grade,
                            ShortName = competitor.ShortName,
                            Nationality = competitor.Nationality,
                            ID = competitor.ID,
                        };
                        UpdateDriver(drv);
                    }
                }

                // The car's driver list is replaced by the drivers in this message, so drivers it
                // leaves out are removed from the car.
                car.Drivers = drvList;

                IEnumerable<string> err = null;
                IEnumerable<string> info = null;
                _srvDataStreamBase.SetCars(new List<Car>() { car }, true, ref err, ref info);
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("HandleActiveCompetitor error: " + ex.Message);
            }
        }

        /// <summary>
        /// Adds a race time to the session start, giving a passing time. It returns -1 when the
        /// start is not positive.
        /// </summary>
        protected long ComputePassingTime(long racetime)
        {
            long startTime = _sessionInfo.ActualStartUtcMilliseconds;
            if (startTime <= 0)
            {
                return -1;
            }

            return startTime + racetime;
        }

        /// <summary>
        /// For example, a start of 1,000,000 and a passing time of 1,090,500 give 90,500. It
        /// returns -1 when the start is not positive.
        /// </summary>
        protected double ComputeRaceTime(long passingtime)
        {
            long startTime = _sessionInfo.ActualStartUtcMilliseconds;
            if (startTime <= 0)
            {
                return -1;
            }

            return TimeSpan.FromMilliseconds(passingtime - startTime).TotalMilliseconds;
        }

        /// <summary>
        /// Turns a server timestamp into milliseconds: integer division by 1000 (truncating), then
        /// subtraction of the server UTC offset. In time-of-day mode it also adds a shift toward
        /// the current UTC time.
        /// </summary>
        protected long ConvertPassing(long passingTime, bool memorizeConvertPassingTimeToTimeOfTheDay = false)
        {
            passingTime = passingTime / 1000 - _serverTimeOffset;
            if (_convertPassingTimeToTimeOfTheDay)
            {
                long passingTimeToTimeOfTheDayOffset = _passingTimeToTimeOfTheDayOffset;
                if (_passingTimeToTimeOfTheDayOffset == 0)
                {
                    if (memorizeConvertPassingTimeToTimeOfTheDay)
                    {
                        // The first memorizing call fixes the shift, so that this event maps to
                        // the current time and later events keep their spacing from it. A computed
                        // shift of exactly 0 counts as unset and is computed again.
                        _passingTimeToTimeOfTheDayOffset = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(DateTime.UtcNow) - passingTime;
                        passingTimeToTimeOfTheDayOffset = _passingTimeToTimeOfTheDayOffset;
                    }
                    else
                    {
                        // Non-memorizing calls before the shift is fixed use a fresh shift, so
                        // their result is the current UTC time.
                        passingTimeToTimeOfTheDayOffset = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(DateTime.UtcNow) - passingTime;
                    }
                }

                return passingTime + passingTimeToTimeOfTheDayOffset;
            }

            return passingTime;
        }

        /// <summary>
        /// Maps the server's session type text through the mapping tables.
        /// </summary>
        private StaticData.SessionType GetSessionType(string sesType)
        {
            if(string.IsNullOrWhiteSpace(sesType))
            {
                // Blank or unmapped types yield SessionType.Not_Defined.
                return SessionType.Not_Defined;
            }

            if(_mappingTables.SessionType.TryGetValue(sesType, out var otype))
            {
                return otype;
            }

            return SessionType.Not_Defined;
        }
    }
}
