/*
 * Replays a recorded timing log to connected clients while answering their protocol requests the
 * way a live timing server would. PrepareDataToReplay must run first. It loads the log and drops
 * the JOIN, ACK and ERROR records. It remembers which channels the log joined, along with an early
 * snapshot message for several of them. It then buckets the remaining messages by racetime in
 * milliseconds, measured from the first running-session status. SetCursorAtRacetime moves a cursor
 * over those buckets and returns the catch-up messages that precede it, while HandleClientRequest
 * answers LOGIN, PING, JOIN and LEAVE per client and records the joined channels that
 * GetClientListToSendMessage uses to pick recipients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Atom.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorroRix.DataStream.Impl.AlKamelV2.DataModel;
using LorroRix.IService;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;

namespace LorroRix.DataStream.Impl.AlKamelV2
{
    /// <summary>
    /// Holds the replay state for one log: the racetime buckets, a cursor into them, per-channel
    /// join snapshots and per-client channel registrations. The three scalar cursor values each sit
    /// behind their own lock object.
    /// </summary>
    public class AlKamelV2ReplayerWithTimingServer : IReplayerWithTimingServer, IDataStreamContext
    {
        private readonly ILorroRixModel _mdl;

        /// <summary>
        /// Config is cast with as, so a config of another type leaves Config null. The replay
        /// dictionary stays null until PrepareDataToReplay runs.
        /// </summary>
        public AlKamelV2ReplayerWithTimingServer(
            IDataStreamConfig config,
            Event ev,
            Session session,
            RaceItem raceStart,
            ILorroRixModel mdl,
            Guid instanceId)
        {
            this._mdl = mdl;
            this.LorroRixSession = session;
            this.LorroRixEvent = ev;
            this.LorroRixRaceStart = raceStart;
            this.Config = config as AlKamelV2Config;
            this.InstanceId = instanceId;

            // Channel names are keyed case-insensitively, in line with the case-insensitive
            // comparisons used when handling JOIN and LEAVE.
            this._joinResponse = new Dictionary<string, RawReplayerMessage>(StringComparer.InvariantCultureIgnoreCase);
            this._joinClientRegister = new Dictionary<Guid, List<string>>();
            // A message whose JSON begins with one of these names as its top-level key is left out
            // of the catch-up list built by SetCursorAtRacetime.
            this._ignoredLogsWhenMovingCursor = new List<string>() 
            { 
                "rgps",
                "weather",
            };
        }

        #region PROPERTIES

        /// <summary> The session linked. </summary>
        public Session LorroRixSession { get; private set; }

        /// <summary> The event linked. </summary>
        public Event LorroRixEvent { get; private set; }

        /// <summary> The linked racestart instance. </summary>
        public RaceItem LorroRixRaceStart { get; private set; }

        /// <summary> The config. </summary>
        public AlKamelV2Config Config { get; private set; }

        /// <summary> The instance identifier. </summary>
        public Guid InstanceId { get; private set; }

        /// <summary> The raw messages to replay. </summary>
        public Dictionary<long, List<RawReplayerMessage>> RawMessagesToReplay
        {
            get
            {
                // Returns the field itself: the dictionary built by the latest PrepareDataToReplay
                // call, or null before the first call.
                return this._rawMessagesToReplay;
            }
        }

        /// <summary> The cursor. </summary>
        public int Cursor
        {
            get
            {
                // Cursor is an index into the enumeration order of RawMessagesToReplay, not a
                // racetime. SetCursorAtRacetime sets it to the index of the bucket that replay
                // resumes from.
                lock (this._cursorLock)
                {
                    return this._cursor;
                }
            }
            set
            {
                lock (this._cursorLock)
                {
                    this._cursor = value;
                }
            }
        }

        /// <summary> The replayer previous race time. </summary>
        public long ReplayerPreviousRaceTime
        {
            get
            {
                // After a cursor move, this holds the racetime key of the bucket at the cursor.
                lock (this._replayerPreviousRaceTimeLock)
                {
                    return this._replayerPreviousRaceTime;
                }
            }
            set
            {
                lock (this._replayerPreviousRaceTimeLock)
                {
                    this._replayerPreviousRaceTime = value;
                }
            }
        }

        /// <summary> True to indicate is moving cursor. </summary>
        public bool IsMovingCursor
        {
            get
            {
                // True only while SetCursorAtRacetime is scanning the buckets; its finally block
                // lowers it again.
                lock (this._isMovingCursorLock)
                {
                    return this._isMovingCursor;
                }
            }
            private set
            {
                lock (this._isMovingCursorLock)
                {
                    this._isMovingCursor = value;
                }
            }
        }

        /// <summary> The start's log datetime timestamp. </summary>
        public DateTime StartLogDatetime { get; private set; }

        /// <summary> The start date time timestamp when replaying messages. </summary>
        public DateTime StartReplayLogDatetime { get; set; }

        #endregion // PROPERTIES

        #region METHODS

        /// <summary> Sets the cursor at racetime. </summary>
        public IEnumerable<RawReplayerMessage> SetCursorAtRacetime(double racetime, Action cancelWaitForNextLog)
        {
            // Negative racetimes are clamped to zero, so a seek before the start lands on the
            // first bucket.
            if (racetime < 0)
            {
                racetime = 0;
            }

            // With no prepared data there is nothing to seek in, and IsMovingCursor is left
            // untouched.
            if (EnumerableTools.IsNullOrEmpty(this._rawMessagesToReplay))
            {
                return null;
            }

            int oldCursor = this._cursor;
            // The flag is raised before the cancel callback runs and is lowered in finally on
            // every exit from the try block.
            this.IsMovingCursor = true;

            if (cancelWaitForNextLog != null)
            {
                cancelWaitForNextLog.Invoke();
            }

            try
            {
                // The racetime is truncated to whole milliseconds, e.g. 2500.9 becomes 2500.
                int tmpRacetime = (int)racetime;
                int cursor = 0;
                List<RawReplayerMessage> result = new List<RawReplayerMessage>();


                // Buckets are walked in enumeration order, which follows the ascending order in
                // which they were added. Example with keys 0, 1000, 2000 and 3000: target 2000
                // stops on the exact match with cursor 2 and a result holding buckets 0 and 1000.
                // Target 2500 reaches 3000, steps back to cursor 2 and removes bucket 2000 again,
                // giving the same result.
                foreach (var item in this._rawMessagesToReplay)
                {
                    if (item.Key == tmpRacetime)
                    {
                        break;
                    }
                    else if (item.Key > tmpRacetime)
                    {
                        // Stepping back lands on the last bucket below the target. The clamp
                        // covers a target below the first key, which gives cursor 0 and an empty
                        // result.
                        cursor--;
                        if (cursor < 0)
                        {
                            cursor = 0;
                        }
                        List<RawReplayerMessage> landingMessages = this._rawMessagesToReplay.ElementAt(cursor).Value;
                        if (landingMessages != null)
                        {
                            // The landing bucket's messages were added on the previous pass.
                            // Removing them leaves only messages strictly before the cursor in the
                            // result.
                            result.RemoveAll(m => landingMessages.Contains(m));
                        }
                        break;
                    }
                    else if (!EnumerableTools.IsNullOrEmpty(item.Value))
                    {
                        foreach (RawReplayerMessage ev in item.Value)
                        {
                            // Messages with no text are skipped.
                            string message = ev.Message?.ToString();
                            if (string.IsNullOrEmpty(message))
                            {
                                continue;
                            }

                            bool addToResult = true;
                            foreach (string ignoredLog in this._ignoredLogsWhenMovingCursor)
                            {
                                // A message is excluded when the ignored name is its first JSON
                                // key, as in {"weather": at the very start of the text.
                                if (message.StartsWith("{\"" + ignoredLog + "\":"))
                                {
                                    addToResult = false;
                                    break;
                                }
                            }
                            if (addToResult)
                            {
                                result.Add(ev);
                            }
                        }
                    }
                    // If no key reaches the target, the loop ends with cursor equal to the bucket
                    // count.
                    cursor++;
                }

                this.Cursor = cursor;
                // Seeking onto the current bucket returns null and leaves the previous racetime
                // and the start datetime unchanged.
                if (cursor == oldCursor)
                {
                    return null;
                }

                // Update datetime of the racetime corresponds to the cursor
                this.ReplayerPreviousRaceTime = 0;
                if (cursor >= 0)
                {
                    var kvp = this._rawMessagesToReplay.ElementAt(cursor);
                    this.ReplayerPreviousRaceTime = kvp.Key;
                    // StartLogDatetime takes the datetime of the first message in the landing
                    // bucket.
                    this.StartLogDatetime = kvp.Value.FirstOrDefault().MessageDateTime;
                }
                return result;
            }
            catch (Exception)
            {
                // Any exception during the seek yields null; finally still lowers IsMovingCursor.
                return null;
            }
            finally
            {
                this.IsMovingCursor = false;
            }
        }

        /// <summary>
        /// Welcome client when he connects.
        /// </summary>
        public IEnumerable<RawReplayerMessage> WelcomeClient(Guid clientId)
        {
            // Clients receive nothing on connect; replies begin with their first request.
            return Array.Empty<RawReplayerMessage>();
        }

        /// <summary>
        /// Handle a request received by a client.
        /// </summary> 
        public IEnumerable<RawReplayerMessage> HandleClientRequest(Guid clientId, string request)
        {
            // Null is returned for empty input, for a request with no readable code, or on an
            // exception. An unrecognised code gives an empty list instead.
            if (string.IsNullOrEmpty(request))
            {
                return null;
            }

            try
            {
                // Item1 is the message code and Item2 the channel name carried by the request.
                var codeAndJson = AlKamelV2Helper.ExtractMessageCodeAndJson(request);
                if (codeAndJson.Item1 == null)
                {
                    return null;
                }

                List<RawReplayerMessage> result = new List<RawReplayerMessage>();
                string message = codeAndJson.Item1;
                switch (message)
                {
                    case "LOGIN":
                        // LOGIN is answered with a fixed protocol description stamped with the
                        // current UTC time, whatever the request's payload.
                        result.Add(new RawReplayerMessage(DateTime.UtcNow, "LOGIN", @"{""min_ver"":""1.0.0"",""name"":""AKS DataPublisher Protocol V2"",""pingRate"":20,""timeout"":40,""ver"":""1.0.0""}", @"LOGIN:++::{""min_ver"":""1.0.0"",""name"":""AKS DataPublisher Protocol V2"",""pingRate"":20,""timeout"":40,""ver"":""1.0.0""}"));
                        break;
                    case "PING":
                        // PING gets an ACK with an empty payload.
                        result.Add(new RawReplayerMessage(DateTime.UtcNow, "ACK", string.Empty, @"ACK:+::"));
                        break;
                    case "JOIN":
                        // A client is registered on its first JOIN, and a null channel list is
                        // replaced, so the code below can index the register directly.
                        if (!this._joinClientRegister.TryGetValue(clientId, out var channels))
                        {
                            this._joinClientRegister.Add(clientId, new List<string>());
                        }
                        else if (channels == null)
                        {
                            this._joinClientRegister[clientId] = new List<string>();
                        }

                        // A missing channel, or one already joined (compared case-insensitively),
                        // produces no reply.
                        if (codeAndJson.Item2 == null || this._joinClientRegister[clientId].Any(x => codeAndJson.Item2.Equals(x, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            break;
                        }

                        this._joinClientRegister[clientId].Add(codeAndJson.Item2);
                        result.Add(new RawReplayerMessage(DateTime.UtcNow, "JOIN", string.Empty, @"JOIN:+:" + codeAndJson.Item2 + ":"));

                        // Special 'timing.analysis' channel
                        if (codeAndJson.Item2.Equals("timing.analysis", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Joining timing.analysis also subscribes the client to its laps,
                            // pitIn and pitOut sub-channels, without a separate JOIN reply for
                            // them.
                            this._joinClientRegister[clientId].Add("timing.analysis.laps");
                            this._joinClientRegister[clientId].Add("timing.analysis.pitIn");
                            this._joinClientRegister[clientId].Add("timing.analysis.pitOut");
                        }

                        // Join last JSON received
                        if (this._joinResponse.TryGetValue(codeAndJson.Item2, out RawReplayerMessage resultJoin))
                        {
                            // The JOIN reply is followed by the snapshot that PrepareDataToReplay
                            // stored for this exact channel name. A channel the log joined but
                            // never filled maps to null and adds nothing.
                            if (resultJoin != null)
                            {
                                result.Add(resultJoin);
                            }
                        }

                        break;
                    case "LEAVE":
                        // A LEAVE from a client that never joined produces no reply.
                        if (!this._joinClientRegister.TryGetValue(clientId, out var channelsToLeave) || channelsToLeave == null)
                        {
                            break;
                        }

                        string removeItem = null;
                        // The reply echoes the stored spelling of the channel, not the spelling in
                        // the request.
                        foreach (string item in channelsToLeave)
                        {
                            if (item.Equals(codeAndJson.Item2, StringComparison.InvariantCultureIgnoreCase))
                            {
                                removeItem = item;
                            }
                        }

                        if (!string.IsNullOrEmpty(removeItem))
                        {
                            channelsToLeave.Remove(removeItem);
                            result.Add(new RawReplayerMessage(DateTime.UtcNow, "LEAVE", string.Empty, @"LEAVE:+:" + removeItem + ":"));
                        }

                        break;
                    default:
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
        /// Determine which clients will receive the respnse.
        /// </summary>
        public IEnumerable<Guid> GetClientListToSendMessage(RawReplayerMessage result)
        {
            // Every client that has sent a JOIN is a recipient, whatever channels it currently
            // holds. Null is returned when the message has no text or no client has joined.
            string message = result?.Message?.ToString();

            if (string.IsNullOrEmpty(message) || EnumerableTools.IsNullOrEmpty(this._joinClientRegister))
            {
                return null;
            }

            List<Guid> clientList = new List<Guid>();
            foreach (var kvp in this._joinClientRegister)
            {
                // Always share
                clientList.Add(kvp.Key);
            }

            return clientList;
        }

        /// <summary>
        /// Prepares the data to replay.
        /// </summary>
        /// <param name="rawData">The raw data.</param>
        public bool PrepareDataToReplay(byte[] rawData, out string err)
        {
            // err stays null on success. Exceptions put their message in err, and an empty load
            // returns false with whatever error the helper reported.
            err = null;
            if (rawData == null)
            {
                err = "There is no data to replay";
                return false;
            }

            // The buckets are rebuilt on every call, while the join snapshots in _joinResponse
            // carry over from earlier calls.
            this._rawMessagesToReplay = new Dictionary<long, List<RawReplayerMessage>>();
            try
            {
                List<RawReplayerMessage> rawData2Replay = AlKamelV2Helper.LoadLogsToReplay(rawData, out err);
                if (EnumerableTools.IsNullOrEmpty(rawData2Replay))
                {
                    return false;
                }

                // Look for timestamp to set logs in a coherent order (racetime asc)
                DateTime? mainTimestamp = null;
                // mainTimestamp is the log datetime of the first running-session status and
                // sessionStartTimestamp is its SessionStartTime. If no such status is found both
                // stay null, and the method returns false.
                long? sessionStartTimestamp = null;

                int messageIndexToStartReplaying = -1;
                // Indices are pushed in ascending order, so the stack yields them highest first
                // and each RemoveAt leaves the lower indices valid.
                Stack<int> indexToRemoveFromList = new Stack<int>();
                int index = 0;
                foreach (var replayMessage in rawData2Replay)
                {
                    string message = replayMessage.Message?.ToString();

                    if (!string.IsNullOrEmpty(replayMessage.MessageCode) && !string.IsNullOrEmpty(message))
                    {
                        // Register JOIN channels and remove JOIN messages
                        if (replayMessage.MessageCode.Equals("JOIN", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // For a JOIN record the message text is the channel name. It is
                            // registered with a null snapshot, which the second pass fills in.
                            indexToRemoveFromList.Push(index);

                            if (!this._joinResponse.ContainsKey(message))
                            {
                                this._joinResponse.Add(message, null);

                                // Special 'timing.analysis' channel
                                if (message.Equals("timing.analysis", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    this._joinResponse.Add("timing.analysis.laps", null);
                                    this._joinResponse.Add("timing.analysis.pitIn", null);
                                    this._joinResponse.Add("timing.analysis.pitOut", null);
                                }
                            }
                        }
                        // Remove ACK and ERROR messages
                        else if (replayMessage.MessageCode.Equals("ACK", StringComparison.InvariantCultureIgnoreCase)
                            || replayMessage.MessageCode.Equals("ERROR", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // ACK and ERROR records are only removed; they register nothing.
                            indexToRemoveFromList.Push(index);
                        }

                        // Looking for sessionStartTime parameter datetime into races status messages
                        if (!mainTimestamp.HasValue
                            && replayMessage.MessageCode.Equals("JSON", StringComparison.InvariantCultureIgnoreCase)
                            && message.Contains("\"isSessionRunning\":true"))
                        {
                            // Only the first status with isSessionRunning true and a positive
                            // SessionStartTime sets the start. The substring test limits full
                            // parsing to likely candidates.
                            TimingSessionStatus tmp = this.ParseJsonStatus(message);
                            if (tmp != null && tmp.IsSessionRunning.HasValue && tmp.IsSessionRunning.Value && tmp.SessionStartTime.HasValue && tmp.SessionStartTime.Value > 0)
                            {
                                messageIndexToStartReplaying = index;
                                sessionStartTimestamp = tmp.SessionStartTime.Value;
                                mainTimestamp = replayMessage.MessageDateTime;
                            }
                        }
                    }

                    index++;
                }
                foreach (int indexToRemove in indexToRemoveFromList)
                {
                    rawData2Replay.RemoveAt(indexToRemove);
                    // The start index is shifted down once for each removed record before it, so
                    // it still points at the same status message.
                    if (indexToRemove < messageIndexToStartReplaying)
                    {
                        messageIndexToStartReplaying--;
                    }
                }

                // With no running-session status the index stays -1 and becomes 0, so the snapshot
                // pass below selects nothing.
                if (messageIndexToStartReplaying < 0)
                {
                    messageIndexToStartReplaying = 0;
                }

                // Keep latest JSON JOIN response message
                index = 0;
                // For JSON messages before the start status, the first one whose text begins with
                // a known channel prefix (ignoring case) becomes that channel's snapshot, but only
                // for channels the log joined. Later matches are skipped because the slot is no
                // longer null.
                foreach (var replayMessage in rawData2Replay)
                {
                    string message = replayMessage.Message?.ToString();

                    if (!string.IsNullOrEmpty(replayMessage.MessageCode) && !string.IsNullOrEmpty(message))
                    {
                        if (replayMessage.MessageCode.Equals("JSON", StringComparison.InvariantCultureIgnoreCase) && index < messageIndexToStartReplaying)
                        {
                            // timing.session.info
                            if (message.StartsWith("{\"timing\":{\"session\":{\"info\":", true, System.Globalization.CultureInfo.InvariantCulture)
                                && this._joinResponse.TryGetValue("timing.session.info", out RawReplayerMessage resultJoin)
                                && resultJoin == null)
                            {
                                this._joinResponse["timing.session.info"] = replayMessage;
                            }
                            // timing.session.entry
                            else if (message.StartsWith("{\"timing\":{\"session\":{\"entry\":", true, System.Globalization.CultureInfo.InvariantCulture)
                                && this._joinResponse.TryGetValue("timing.session.entry", out resultJoin)
                                && resultJoin == null)
                            {
                                this._joinResponse["timing.session.entry"] = replayMessage;
                            }
                            // timing.session.classes
                            else if (message.StartsWith("{\"timing\":{\"session\":{\"classes\":", true, System.Globalization.CultureInfo.InvariantCulture)
                                && this._joinResponse.TryGetValue("timing.session.classes", out resultJoin)
                                && resultJoin == null)
                            {
                                this._joinResponse["timing.session.classes"] = replayMessage;
                            }
                            // timing.session.track.info
                            else if (message.StartsWith("{\"timing\":{\"session\":{\"track\":{\"info\":", true, System.Globalization.CultureInfo.InvariantCulture)
                                && this._joinResponse.TryGetValue("timing.session.track.info", out resultJoin)
                                && resultJoin == null)
                            {
                                this._joinResponse["timing.session.track.info"] = replayMessage;
                            }
                            // timing.session.status
                            else if (message.StartsWith("{\"timing\":{\"session\":{\"status\":", true, System.Globalization.CultureInfo.InvariantCulture)
                                && this._joinResponse.TryGetValue("timing.session.status", out resultJoin)
                                && resultJoin == null)
                            {
                                this._joinResponse["timing.session.status"] = replayMessage;
                            }
                            // timing.session.flags
                            else if (message.StartsWith("{\"timing\":{\"session\":{\"flags\":", true, System.Globalization.CultureInfo.InvariantCulture)
                                && this._joinResponse.TryGetValue("timing.session.flags", out resultJoin)
                                && resultJoin == null)
                            {
                                this._joinResponse["timing.session.flags"] = replayMessage;
                            }
                            // timing.session.trackLimits
                            else if (message.StartsWith("{\"timing\":{\"session\":{\"trackLimits\":", true, System.Globalization.CultureInfo.InvariantCulture)
                                && this._joinResponse.TryGetValue("timing.session.trackLimits", out resultJoin)
                                && resultJoin == null)
                            {
                                this._joinResponse["timing.session.trackLimits"] = replayMessage;
                            }
                            // raceControl.messages
                            else if (message.StartsWith("{\"raceControl\":{\"messages\":", true, System.Globalization.CultureInfo.InvariantCulture)
                                && this._joinResponse.TryGetValue("raceControl.messages", out resultJoin)
                                && resultJoin == null)
                            {
                                this._joinResponse["raceControl.messages"] = replayMessage;
                            }
                            // timing.analysis.laps
                            else if (message.StartsWith("{\"timing\":{\"analysis\":{\"laps\":", true, System.Globalization.CultureInfo.InvariantCulture)
                                && this._joinResponse.TryGetValue("timing.analysis.laps", out resultJoin)
                                && resultJoin == null)
                            {
                                this._joinResponse["timing.analysis.laps"] = replayMessage;
                            }
                        }
                    }

                    index++;
                }

                // Without a running-session status there is no reference point for racetimes, so
                // nothing is bucketed.
                if (!mainTimestamp.HasValue || EnumerableTools.IsNullOrEmpty(rawData2Replay))
                {
                    return false;
                }

                // Dictionary RacetimeMillisecond, <RawReplayerMessage>
                foreach (var group in rawData2Replay
                    .OrderBy(x => x.MessageDateTime)
                    .GroupBy(x => x.MessageDateTime, x => x))
                {
                    // Ignore empty groups
                    var messages = group?.ToList();
                    if (EnumerableTools.IsNullOrEmpty(messages))
                    {
                        continue;
                    }

                    // Ignore messages when datetime is before eventStarted datetime
                    if (group.Key < mainTimestamp.Value)
                    {
                        // Groups earlier than the start status are dropped, so the first bucket is
                        // at the status message's own datetime or later.
                        continue;
                    }

                    double loadAt;
                    // The choice depends on whether the converted mainTimestamp and
                    // sessionStartTimestamp are at least 60000 ms apart. E.g. converted values
                    // 1000000 and 880000 differ by 120000, so a group converting to 1005000 gets
                    // key 125000. With sessionStartTimestamp 970000 the gap is only 30000, so the
                    // key is the time elapsed since mainTimestamp, 5000.
                    if (Math.Abs(AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(mainTimestamp.Value) - sessionStartTimestamp.Value) >= 60000L)
                    {
                        // Calculate the racetime depending of timestamp sessionStartTimestamp
                        loadAt = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(group.Key) - sessionStartTimestamp.Value;
                    }
                    else
                    {
                        // Calculate the racetime depending of timestamp mainTimestamp
                        loadAt = (group.Key - mainTimestamp.Value).TotalMilliseconds;
                    }
                    // The cast truncates toward zero. Different datetimes that reduce to the same
                    // key share a bucket and are merged below.
                    long key = (long)loadAt;

                    if (!this._rawMessagesToReplay.ContainsKey(key))
                    {
                        if (this._rawMessagesToReplay.Count == 0)
                        {
                            // Groups arrive in ascending datetime order, so the first bucket added
                            // gives StartLogDatetime.
                            this.StartLogDatetime = group.Key;
                        }
                        this._rawMessagesToReplay.Add(key, messages);
                    }
                    else
                    {
                        // Complete existant list
                        List<RawReplayerMessage> storedMessages = this._rawMessagesToReplay[key] ?? new List<RawReplayerMessage>();
                        storedMessages.AddRange(messages);
                        this._rawMessagesToReplay[key] = storedMessages;
                    }
                }

                // Returns true only if at least one bucket was built.
                return !EnumerableTools.IsNullOrEmpty(this._rawMessagesToReplay);
            }
            catch (Exception ex)
            {
                err = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads the timing.session.status node of a JSON object into TimingSessionStatus. Returns
        /// null for empty text, JSON that is not an object, a missing node or any parse failure.
        /// </summary>
        private TimingSessionStatus ParseJsonStatus(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            try
            {
                if (JsonConvert.DeserializeObject(json) is JObject obj)
                {
                    var node = obj.SelectToken("timing.session.status");
                    if (node != null)
                    {
                        return node.ToObject<TimingSessionStatus>();
                    }

                    return null;
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Lists each path in AlKamelV2Helper.SuscribedChannels that is present in the JSON object.
        /// Returns an empty list when the text is not an object, and null for empty input or a
        /// parse failure.
        /// </summary>
        private IEnumerable<string> ExtractJsonChannels(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return null;
            }

            List<string> result = new List<string>();

            try
            {
                if (JsonConvert.DeserializeObject(message) is JObject obj)
                {
                    foreach (string channel in AlKamelV2Helper.SuscribedChannels)
                    {
                        if (obj.SelectToken(channel) != null)
                        {
                            result.Add(channel);
                        }
                    }
                }

                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion // METHODS

        #region ATTRIBUTES

        /// <summary>
        /// Top-level JSON keys that SetCursorAtRacetime leaves out of its catch-up result.
        /// </summary>
        private IEnumerable<string> _ignoredLogsWhenMovingCursor;

        /// <summary>
        /// Guards _cursor for the Cursor property.
        /// </summary>
        private object _cursorLock = new object();
        private int _cursor;

        /// <summary>
        /// Guards _replayerPreviousRaceTime for the ReplayerPreviousRaceTime property.
        /// </summary>
        private object _replayerPreviousRaceTimeLock = new object();
        private long _replayerPreviousRaceTime;

        /// <summary>
        /// Guards _isMovingCursor for the IsMovingCursor property.
        /// </summary>
        private object _isMovingCursorLock = new object();
        private bool _isMovingCursor;


        /// <summary> Store the RACETIME and the messages to be sent. </summary>
        private Dictionary<long, List<RawReplayerMessage>> _rawMessagesToReplay;

        /// <summary> Store join response for each JOIN request. </summary>
        /// <remarks> Key is a JsonChannel and Value is a Message to sent to the client. </remarks>
        private Dictionary<string, RawReplayerMessage> _joinResponse;

        /// <summary> register the channel to share for each client. </summary>
        /// <remarks> The client must join first. </remarks>
        private Dictionary<Guid, List<string>> _joinClientRegister;

        #endregion // ATTRIBUTES
    }
}
