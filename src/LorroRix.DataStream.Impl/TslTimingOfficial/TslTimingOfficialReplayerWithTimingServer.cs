/*
 * Replays recorded timing logs to connected clients as if they came from a live timing server.
 * PrepareDataToReplay must run first. It loads the log bytes and moves the authentication and
 * event messages seen before the live section into welcome and connect replies. It then buckets
 * the remaining messages into _rawMessagesToReplay by milliseconds since the session start.
 * WelcomeClient and HandleClientRequest answer clients from those replies and keep a per-client
 * identifier list, which GetClientListToSendMessage reads. SetCursorAtRacetime moves the shared
 * Cursor to a slot and returns the earlier messages a client needs to catch up.
 */
using Atom.Core;
using LorroRix.IService;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.DataStream.Impl.TslTimingOfficial
{
    /// <summary>
    /// The cursor, the previous racetime and the moving flag each use their own lock object, so
    /// reading one of them never waits on another.
    /// </summary>
    public class TslTimingOfficialReplayerWithTimingServer
        : IReplayerWithTimingServer,
        IDataStreamContext
    {
        #region Fields
        private readonly ILorroRixModel _mdl;
        /// <summary>
        /// Position of the current slot in the enumeration order of _rawMessagesToReplay, not a
        /// racetime; SetCursorAtRacetime writes it through Cursor.
        /// </summary>
        private Int32 _cursor;
        /// <summary>
        /// Key of the slot the cursor was last moved to, in milliseconds since the session start.
        /// </summary>
        private long _replayerPreviousRaceTime;
        /// <summary>
        /// True only while SetCursorAtRacetime is scanning; the finally block there clears it even
        /// when the scan throws.
        /// </summary>
        private Boolean _isMovingCursor;
        /// <summary>
        /// Dictionary containing
        /// Key - raw racetime extracted from log file
        /// Value - list of messages
        /// </summary>
        private Dictionary<long, List<RawReplayerMessage>> _rawMessagesToReplay;
        /// <summary>
        /// Replies sent when a client's DATA request contains ChallengeResponse: the AuthResult and
        /// other DATA-coded messages logged before the live section.
        /// </summary>
        private List<TslMessage> _connectResponse;
        /// <summary>
        /// Replies returned by WelcomeClient: the AuthChallenge and ActiveEvent messages from
        /// before the live section, plus one ActiveSession copy rewritten as pending.
        /// </summary>
        private List<TslMessage> _welcomeResponse;
        /// <summary>
        /// Per-client identifier list, created with a default set on the client's first SET request
        /// and edited by Subscribe requests.
        /// </summary>
        private Dictionary<Guid, List<string>> _clientRegister;
        /// <summary>
        /// Identifiers compared case-insensitively with MsgIdentifier to leave messages out of the
        /// catch-up list in SetCursorAtRacetime; the constructor creates it empty.
        /// </summary>
        private IEnumerable<String> _ignoredLogsWhenMovingCursor;

        private Object _cursorLock = new Object();
        private object _replayerPreviousRaceTimeLock = new object();
        private Object _isMovingCursorLock = new Object();
        #endregion Fields

        #region PublicConstructors
        /// <summary>
        /// Stores the context and creates empty reply lists and an empty client register;
        /// _rawMessagesToReplay stays null until PrepareDataToReplay runs.
        /// </summary>
        public TslTimingOfficialReplayerWithTimingServer(
            IDataStreamConfig config,
            Event ev,
            Session session,
            RaceItem raceStart,
            ILorroRixModel mdl,
            Guid instanceId)
        {
            _mdl = mdl;
            LorroRixSession = session;
            LorroRixEvent = ev;
            LorroRixRaceStart = raceStart;
            // The as cast leaves Config null, rather than throwing, when the given config is not a
            // TslTimingOfficialConfig.
            Config = config as TslTimingOfficialConfig;
            _connectResponse = new List<TslMessage>();
            _welcomeResponse = new List<TslMessage>();
            _clientRegister = new Dictionary<Guid, List<string>>();
            _ignoredLogsWhenMovingCursor = new List<string>();
        }
        #endregion PublicConstructors

        #region Properties
        public Session LorroRixSession { get; private set; }
        public Event LorroRixEvent { get; private set; }
        public RaceItem LorroRixRaceStart { get; private set; }
        public TslTimingOfficialConfig Config { get; private set; }
        public Guid InstanceId { get; private set; }

        /// <summary>
        /// <inheritdoc cref="RawReplayerMessage"/>
        /// </summary>
        public Dictionary<long, List<RawReplayerMessage>> RawMessagesToReplay
        {
            get
            {
                return _rawMessagesToReplay;
            }
        }

        /// <summary>
        /// Index of the slot where replay resumes, counted in dictionary enumeration order; every
        /// read and write takes _cursorLock.
        /// </summary>
        public int Cursor
        {
            get
            {
                lock (_cursorLock)
                {
                    return _cursor;
                }
            }
            set
            {
                lock (_cursorLock)
                {
                    _cursor = value;
                }
            }
        }


        /// <summary>
        /// Set from the key of the new cursor slot after each move that changes the cursor.
        /// </summary>
        public long ReplayerPreviousRaceTime
        {
            get
            {
                lock (_replayerPreviousRaceTimeLock)
                {
                    return _replayerPreviousRaceTime;
                }
            }
            set
            {
                lock (_replayerPreviousRaceTimeLock)
                {
                    _replayerPreviousRaceTime = value;
                }
            }
        }


        /// <summary>
        /// The setter is private, so only SetCursorAtRacetime raises and lowers this flag around
        /// its scan.
        /// </summary>
        public Boolean IsMovingCursor
        {
            get
            {
                lock (_isMovingCursorLock)
                {
                    return _isMovingCursor;
                }
            }
            private set
            {
                lock (_isMovingCursorLock)
                {
                    _isMovingCursor = value;
                }
            }
        }


        /// <summary>
        /// PrepareDataToReplay sets this to the time of the first slot added, and
        /// SetCursorAtRacetime sets it to the first message time of the slot it moves to.
        /// </summary>
        public DateTime StartLogDatetime { get; private set; }
        /// <summary>
        /// Start Reading log date time
        /// </summary>
        public DateTime StartReplayLogDatetime { get; set; }
        #endregion Properties

        #region PublicMethods
        /// <summary>
        /// Moves the cursor to the slot for racetime and returns the messages of all earlier slots.
        /// It returns null when there is no data, when the cursor does not move, or when anything
        /// throws. With keys 0, 500 and 1200 and racetime 800, slots 0 and 500 are collected. Key
        /// 1200 is past the target, so index steps back to 1 and slot 500's messages are removed
        /// again. Cursor becomes 1, and only slot 0's messages are returned.
        /// </summary>
        public IEnumerable<RawReplayerMessage> SetCursorAtRacetime(double racetime, Action cancelWaitForNextLog)
        {
            // A negative time is clamped so that the scan starts from the first slot.
            if (racetime < 0)
                racetime = 0;
            if (_rawMessagesToReplay.IsNullOrEmpty())
                return null;
            // Kept so that the method can tell afterwards whether the move changed anything.
            var cursorBackup = _cursor;
            IsMovingCursor = true;

            // Called before the scan, so a pending wait for the next log is cancelled while the
            // cursor moves.
            if (cancelWaitForNextLog != null)
                cancelWaitForNextLog();
            try
            {
                // The cast drops the fraction, so 800.9 is compared as 800 against the
                // whole-millisecond keys.
                var racetimeMs = (int)racetime;
                var index = 0;
                var result = new List<RawReplayerMessage>();
                var slotStart = 0;
                foreach (var messagePair in _rawMessagesToReplay)
                {
                    // On an exact match the cursor stops on this slot, and its own messages stay
                    // out of the result.
                    if (messagePair.Key == racetimeMs)
                    {
                        break;
                    }
                    else if (messagePair.Key > racetimeMs)
                    {
                        // When a key is past the target, the cursor steps back to the previous
                        // slot, the last one before the target. It is clamped to 0 when the very
                        // first slot is already past the target.
                        index--;
                        if (index < 0)
                            index = 0;
                        // slotStart marks where the previous slot's messages begin, so this drops
                        // only that slot, which the cursor now points to and which will be
                        // replayed from there.
                        result.RemoveRange(slotStart, result.Count - slotStart);

                        break;
                    }

                    // Remembered before adding, so that a later overshoot can undo exactly this
                    // slot's additions.
                    slotStart = result.Count;
                    if (!messagePair.Value.IsNullOrEmpty())
                    {
                        foreach (var rawmessage in messagePair.Value)
                        {
                            // Messages without a payload, type or identifier are skipped; any
                            // payload that is not a TslMessage makes the cast throw, and the catch
                            // then returns null.
                            if (rawmessage.Message == null)
                                continue;
                            var msg = (TslMessage)rawmessage.Message;
                            if (string.IsNullOrEmpty(msg.MsgIdentifier) || string.IsNullOrEmpty(msg.MsgType))
                                continue;

                            var addToList = true;
                            foreach (var ignoredLog in _ignoredLogsWhenMovingCursor)
                            {
                                if (!ignoredLog.Equals(msg.MsgIdentifier, StringComparison.InvariantCultureIgnoreCase))
                                    continue;
                                addToList = false;
                                break;
                            }

                            if (!addToList)
                                continue;

                            result.Add(rawmessage);
                        }
                    }

                    // index counts slots, not messages, which matches the position later passed to
                    // ElementAt.
                    index++;
                }

                // Save the current cursor
                Cursor = index;

                // When the slot is unchanged, null tells the caller nothing moved; Cursor has
                // already been rewritten with the same value.
                if (index == cursorBackup)
                    return null;

                ReplayerPreviousRaceTime = 0;
                if (index >= 0)
                {
                    // ElementAt walks the dictionary in the same enumeration order as the scan, so
                    // the key and the first message belong to the slot the cursor now names.
                    var movedCursor = _rawMessagesToReplay.ElementAt(index);
                    ReplayerPreviousRaceTime = movedCursor.Key;
                    StartLogDatetime = movedCursor.Value.FirstOrDefault().MessageDateTime;
                }

                return result;
            }
            catch (Exception)
            {
                // Any exception yields null, and the finally block still clears IsMovingCursor.
                return null;
            }
            finally
            {
                IsMovingCursor = false;
            }
        }

        /// <summary>
        /// Builds a new message for every welcome reply, all stamped with one UtcNow value so they
        /// share a timestamp; clientId is not read. It returns an empty list when there are no
        /// replies, and an empty array when building throws.
        /// </summary>
        public IEnumerable<RawReplayerMessage> WelcomeClient(Guid clientId)
        {
            var result = new List<RawReplayerMessage>();
            try
            {
                if (_welcomeResponse.IsNullOrEmpty())
                    return result;

                var dt = DateTime.UtcNow;
                foreach (var message in _welcomeResponse)
                {
                    result.Add(new RawReplayerMessage(
                                dt,
                                message.MsgType,
                                message,
                                message.RawMessage));
                }
                return result;
            }
            catch (Exception)
            {
                return new RawReplayerMessage[] { };
            }
        }

        /// <summary>
        /// Answers a client request according to its type. DATA with a ChallengeResponse returns
        /// the connect replies, GET returns a placeholder, and SET updates the client's identifier
        /// list. Null comes back for an empty request, for a request without a type or JSON part,
        /// or on any exception.
        /// </summary>
        public IEnumerable<RawReplayerMessage> HandleClientRequest(Guid clientId, String request)
        {
            if (string.IsNullOrEmpty(request))
                return null;

            try
            {
                var extractMessageCodesAndJson = TslTimingOfficialHelper.ExtractMessageCodeAndJson(request);

                if (extractMessageCodesAndJson.MsgType == null || extractMessageCodesAndJson.Json == null)
                    return null;

                // The list stays empty for types other than DATA, GET and SET, and for DATA
                // without ChallengeResponse.
                var result = new List<RawReplayerMessage>();

                switch (extractMessageCodesAndJson.MsgType)
                {
                    case "DATA":

                        // The substring test is case-sensitive and runs on the whole raw request,
                        // not only on its JSON part.
                        if (request.Contains("ChallengeResponse") && _connectResponse.IsNullOrEmpty() ==false)
                        {
                            foreach (var message in _connectResponse)
                            {
                                result.Add(new RawReplayerMessage(
                                DateTime.UtcNow,
                                message.MsgType,
                                message,
                                message.RawMessage));
                            }
                        }
                        break;
                    case "GET":
                        // Response to a getevent.
                        // If we return a DATA and a MsgIdentifier.
                        // This will indicate to the host to send the 
                        // last log that has this Msg Identifier to the client
                        result.Add(
                            new RawReplayerMessage(
                                DateTime.UtcNow,
                                "DATA",
                                new TslMessage()
                                {
                                    MsgType = "DATA",
                                    MsgIdentifier = extractMessageCodesAndJson.MsgIdentifier
                                }));

                        break;
                    case "SET":
                        // The first SET from a client registers it with this default list,
                        // whatever the SET asks for. A later SET whose stored list is null gets an
                        // empty list instead.
                        if (_clientRegister.TryGetValue(clientId, out List<string> msgidentifier) == false)
                        {
                            _clientRegister.Add(
                                clientId,
                                new List<String>
                                {
                                    "ActiveSession",
                                    "ActiveCompetitor",
                                    "GroupResult",
                                    "Inter",
                                    "Lap",
                                    "PitIn",
                                    "PitOut",
                                    "Result",
                                    "Sector"
                                });
                        }
                        else if (msgidentifier == null)
                        {
                            _clientRegister[clientId] = new List<string>();
                        }

                        // Only a Subscribe SET edits the list; any other SET identifier just
                        // registers the client.
                        if (extractMessageCodesAndJson.MsgIdentifier != null && extractMessageCodesAndJson.MsgIdentifier.Equals("Subscribe", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Check if the client subscribe to messages
                            var jobject = Newtonsoft.Json.Linq.JObject.Parse(extractMessageCodesAndJson.Json);

                            if (jobject != null)
                            {
                                // Get all the properties of the json
                                var properties = jobject.Properties();
                                if (properties.IsNullOrEmpty() == false)
                                {
                                    //Loop through the properties
                                    foreach (var property in properties)
                                    {
                                        var hasValues = property.HasValues;

                                        // Properties with no value or with an empty name are
                                        // ignored.
                                        if (!hasValues || string.IsNullOrEmpty(property.Name))
                                            continue;

                                        // A value of 1 subscribes and any other number
                                        // unsubscribes; a value that cannot convert to int throws,
                                        // and the request then returns null. For
                                        // {"Lap":0,"Weather":1}, Lap is removed and Weather is
                                        // added.
                                        var identifier = property.Name;
                                        //Check the value of the message code
                                        if ((int)property.Value == 1)
                                        {
                                            // The check is case-insensitive, so an identifier
                                            // already present in another case is not added twice.
                                            if (_clientRegister[clientId].Any(x => identifier.Equals(x, StringComparison.InvariantCultureIgnoreCase)) == false)
                                                //The client subscribe to the performance message
                                                _clientRegister[clientId].Add(identifier);
                                        }
                                        else
                                        {
                                            //The client unsubscribe to the performance message
                                            if (_clientRegister[clientId].Any(x => identifier.Equals(x, StringComparison.InvariantCultureIgnoreCase)))
                                                _clientRegister[clientId].Remove(identifier);
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns every registered client whenever the message's ToString is non-empty, without
        /// consulting their identifier lists. It returns null when the message is null or empty, or
        /// when no client is registered.
        /// </summary>
        public IEnumerable<Guid> GetClientListToSendMessage(RawReplayerMessage result)
        {
            if (result?.Message?.ToString() is string type && string.IsNullOrEmpty(type) == false && _clientRegister.IsNullOrEmpty() == false)
            {
                var clientList = new List<Guid>();
                foreach (var client in _clientRegister)
                {
                    clientList.Add(client.Key);
                }
                return clientList;
            }
            return null;

        }


        /// <summary>
        /// Prepare all the logs contained in the <see cref="rawData"/> parameter<seealso cref="System.Byte"/>.
        /// </summary>
        /// <param name="rawData">Logs to be replayed.</param>
        /// <param name="err">Error message raised by the function</param>
        /// <returns>true if there were no error</returns>
        public bool PrepareDataToReplay(Byte[] rawData, out string err)
        {
            // Scans the log once to fill the reply lists and find the session start, then groups
            // the remaining messages into millisecond slots. Only the slot dictionary is reset, so
            // _welcomeResponse and _connectResponse keep what earlier calls added.
            err = null;
            if (rawData == null)
            {
                err = @"There is no data to replay";
                return false;
            }
            // From this point, a failed call leaves the dictionary empty rather than holding
            // earlier data.
            _rawMessagesToReplay = new Dictionary<long, List<RawReplayerMessage>>();
            try
            {

                var listOfMessages = TslTimingOfficialHelper.LoadLogsToReplay(rawData, out err);
                if (listOfMessages.IsNullOrEmpty())
                {
                    // err is left as the loader set it.
                    return false;
                }

                // startRaceDatetime is the log time of the chosen ActiveSession and becomes
                // racetime 0; lastWelcomeIndex is that message's position and is kept aligned as
                // indexes are removed.
                DateTime? startRaceDatetime = null;
                long? activeSessionTimestamp = null;
                var lastWelcomeIndex = -1;
                var recordFlag = false;
                long? activeEventTimestamp = null;
                // Liste des index à supprimer depuis la fin
                Stack<int> indexesToRemove = new Stack<int>();


                // Skipped messages still advance index, so the pushed indexes match positions in
                // listOfMessages.
                var index = 0;
                foreach (var timingMessage in listOfMessages)
                {
                    if (timingMessage?.Message == null)
                    {
                        index++;
                        continue;
                    }
                    var msg = (TslMessage)timingMessage.Message;
                    if (string.IsNullOrEmpty(msg.MsgType) ||
                        string.IsNullOrEmpty(msg.Json) ||
                        string.IsNullOrEmpty(msg.MsgIdentifier))
                    {
                        index++;
                        continue;
                    }

                    // Until the LIVEBEGINSECTION code appears, each matching setup message is
                    // pushed for removal from the replay; identifier checks come first, then the
                    // message code.
                    if (recordFlag == false)
                    {
                        if (msg.MsgIdentifier.Equals("AuthChallenge", StringComparison.InvariantCultureIgnoreCase) ||
                            msg.MsgIdentifier.Equals("ActiveEvent", StringComparison.InvariantCultureIgnoreCase))
                        {
                            indexesToRemove.Push(index);
                            _welcomeResponse.Add(msg);
                        }
                        else if (msg.MsgIdentifier.Equals("AuthResult", StringComparison.InvariantCultureIgnoreCase))
                        {
                            indexesToRemove.Push(index);
                            // indexes to remove at startup until the begining of event so we don't replay all logs at start
                            _connectResponse.Add(msg);
                        }
                        else if (timingMessage.MessageCode.Equals("DATA", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Any other DATA-coded message before the live section, ActiveSession
                            // included, also becomes a connect reply.
                            indexesToRemove.Push(index);
                            // indexes to remove at startup until the begining of event so we don't replay all logs at start
                            _connectResponse.Add(msg);
                        }
                        else if (timingMessage.MessageCode.Equals("LIVEBEGINSECTION", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The marker itself is removed, and the scan ends here if the session
                            // start and the event offset are both known; otherwise it continues
                            // looking for them.
                            recordFlag = true;
                            indexesToRemove.Push(index);
                            // Break if we have find the ActiveSession start and ActiveEvent - end message
                            if (activeSessionTimestamp != null && activeEventTimestamp != null)
                                break;
                        }
                    }

                    /// After everything we catched the last ActiveSession from Timing with the StartRacetime set 
                    if (startRaceDatetime == null && msg.MsgIdentifier.Equals("ActiveSession", StringComparison.InvariantCultureIgnoreCase))
                    {
                        /// Get the last ActiveSession - Start message
                        var jobject = Newtonsoft.Json.Linq.JObject.Parse(msg.Json);
                        if (jobject != null)
                        {
                            // The Any check adds the pending copy only once, from the first
                            // ActiveSession examined.
                            if (_welcomeResponse.Any(x => x.MsgIdentifier.Equals("ActiveSession", StringComparison.InvariantCultureIgnoreCase)) == false)
                            {
                                // Welcome clients with a pending session
                                var pendingSession = Newtonsoft.Json.Linq.JObject.Parse(msg.Json);
                                pendingSession["State"] = "Pending";
                                pendingSession.Remove("ActualStart");
                                _welcomeResponse.Add(new TslMessage()
                                {
                                    MsgType = msg.MsgType,
                                    MsgIdentifier = msg.MsgIdentifier,
                                    Json = pendingSession.ToString(Newtonsoft.Json.Formatting.None)
                                });
                            }

                            if (jobject.TryGetValue("ActualStart", out Newtonsoft.Json.Linq.JToken start)
                                && jobject.TryGetValue("State", out Newtonsoft.Json.Linq.JToken stateToken))
                            {
                                var state = (string)stateToken;
                                // A blank or Complete state ends the whole scan, not just this
                                // message; if no start was found yet, the method then returns
                                // false.
                                if (string.IsNullOrWhiteSpace(state) || state.Equals("Complete", StringComparison.InvariantCultureIgnoreCase))
                                    break;

                                // The first ActiveSession that has ActualStart and a running state
                                // fixes the origin; slot keys are measured from its log time, not
                                // from ActualStart.
                                activeSessionTimestamp = (long?)start;
                                startRaceDatetime = timingMessage.MessageDateTime;
                                lastWelcomeIndex = index;
                                // When this ActiveSession was the last message pushed as a connect
                                // reply, it is taken back out so it is replayed instead of sent on
                                // connect.
                                if (Equals(_connectResponse.LastOrDefault(), msg))
                                {
                                    _connectResponse.RemoveAt(_connectResponse.Count - 1);
                                    // Pop undoes the most recent push, which the DATA branch made
                                    // for this same message just before adding it to
                                    // _connectResponse, so the message stays in the replay.
                                    indexesToRemove.Pop();
                                }

                                // Ends the scan once the live section has started and the event
                                // offset is known.
                                if (recordFlag == true && activeEventTimestamp != null)
                                    break;
                            }
                        }
                    }

                    // the last ActiveEvent havind a ActiveEvent timestamp
                    if (activeEventTimestamp == null)
                    {
                        // Only the first ActiveEvent is read; one without UTCOffset ends the scan
                        // and leaves the offset null.
                        if (msg.MsgIdentifier.Equals("ActiveEvent", StringComparison.InvariantCultureIgnoreCase))
                        {
                            var jobject = Newtonsoft.Json.Linq.JObject.Parse(msg.Json);
                            if (jobject != null)
                            {
                                if (jobject.TryGetValue("UTCOffset", out Newtonsoft.Json.Linq.JToken UTCOffset))
                                {
                                    // A null or non-numeric UTCOffset makes this cast throw, and
                                    // the catch returns false.
                                    activeEventTimestamp = (long)UTCOffset;
                                }
                                else break;

                                if (recordFlag == true && activeSessionTimestamp != null)
                                    break;
                            }
                            else
                                break;
                        }
                    }
                    index++;
                }

                // Stack enumeration is last-in-first-out and indexes were pushed in ascending
                // order, so removal runs from the highest index and each RemoveAt leaves the lower
                // pending indexes valid; pushes 1, 3 and 4 are removed as 4, 3, 1.
                foreach (var i in indexesToRemove)
                {
                    listOfMessages.RemoveAt(i);

                    // Each removed message that lies before the session message shifts that
                    // message down by one.
                    if (i < lastWelcomeIndex)
                        lastWelcomeIndex--;
                }

                if (lastWelcomeIndex < 0)
                    lastWelcomeIndex = 0;

                // Without a usable ActiveSession there is no origin, so nothing can be replayed.
                if (startRaceDatetime == null || listOfMessages.IsNullOrEmpty())
                {
                    return false;
                }

                // Subtracts the event offset, counted as 0 when missing, then divides by 1000;
                // ActualStart 7200000 with offset 3600000 gives 3600.
                activeSessionTimestamp = (activeSessionTimestamp.Value - activeEventTimestamp.GetValueOrDefault()) / 1000;

                // Messages are sorted by log time and grouped by identical timestamps, so slots
                // are added in ascending time order.
                foreach (var grp in from x in listOfMessages
                                    let d = x.MessageDateTime
                                    orderby d

                                    group x by d into g
                                    select new { g.Key, Value = g.Select(x => x).ToList() })
                {

                    var grpList = grp.Value;
                    // Groups logged before the session start are dropped, so the smallest key is
                    // 0, for messages logged at the session message's own time.
                    if (grpList.IsNullOrEmpty() || grp.Key < startRaceDatetime)
                    {
                        continue;
                    }

                    // The key is in milliseconds: a message 2.5 s after the
                    // start gets key 2500.
                    var racetimeMs = (int)(grp.Key - startRaceDatetime.Value).TotalMilliseconds;


                    if (_rawMessagesToReplay.ContainsKey(racetimeMs) == false)
                    {
                        if (_rawMessagesToReplay.Count == 0)
                        {
                            // Only the first slot added sets StartLogDatetime.
                            StartLogDatetime = grp.Key;
                        }
                        _rawMessagesToReplay.Add(racetimeMs, grpList);
                    }
                    else
                    {
                        // Log times less than a millisecond apart truncate to the same key, so
                        // their groups are merged into one slot here.
                        var storedMessages = _rawMessagesToReplay[racetimeMs] ?? new List<RawReplayerMessage>();
                        storedMessages.AddRange(grpList);
                        _rawMessagesToReplay[racetimeMs] = storedMessages;
                    }
                }

                // True only when at least one slot was built.
                return _rawMessagesToReplay.IsNullOrEmpty() == false;
            }
            catch (Exception exc)
            {
                // Any parse or cast failure is reported through err, and the reply lists keep
                // whatever the scan added before it failed.
                err = exc.Message;
                return false;
            }
        }


        
        #endregion PublicMethods

    }
}
