/*
 * Replays recorded timing-feed messages against a replay clock counted in milliseconds from a base
 * time. PrepareDataToReplay must run first: it reads a source and a destination folder from a
 * compressed payload, empties the destination, loads the source messages, takes the base time from
 * an entry-list message and groups every later message into slots keyed by elapsed milliseconds.
 * SetCursorAtRacetime then jumps to a race time: it returns the messages of all slots before that
 * point and moves Cursor, ReplayerPreviousRaceTime and StartLogDatetime to the slot where replay
 * resumes. The client-facing methods send nothing per client and address each message to
 * Guid.Empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Atom.Core;

using LorroRix.DataStream.Impl.Loggers;
using LorroRix.DataStream.Impl.SwissTiming.DataModel;

using LorroRix.IService;
using LorroRix.IService.DataStream;

using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.Serializer;

namespace LorroRix.DataStream.Impl.SwissTiming
{
    public class SwissTimingReplayerWithTimingServer : IReplayerWithTimingServer, IDataStreamContext
    {
        #region [Fields]

        /// <summary>
        /// Each of the three shared values has its own lock, taken only inside its property
        /// accessors.
        /// </summary>
        private readonly object _cursorLock = new();
        private readonly object _replayerPreviousRaceTimeLock = new();
        private readonly object _isMovingCursorLock = new();

        private readonly ILorroRixModel _mdl;

        /// <summary>
        /// Index, in the slot dictionary's enumeration order, of the slot where replay resumes.
        /// </summary>
        private int _cursor;
        private long _replayerPreviousRaceTime;
        private bool _isMovingCursor;

        /// <summary>
        /// Key is milliseconds since the base time; the value holds every message whose timestamp
        /// truncates to that millisecond.
        /// </summary>
        private Dictionary<long, List<RawReplayerMessage>> _rawMessagesToReplay;
        /// <summary>
        /// First JSON property names whose messages are left out of the list returned by a cursor
        /// jump; the constructor starts it empty.
        /// </summary>
        private IEnumerable<string> _ignoredLogsWhenMovingCursor;

        private string _sourceFolder;
        /// <summary>
        /// Set by PrepareDataToReplay; this folder is emptied again on each cursor move.
        /// </summary>
        private string _destFolder;

        #endregion [Fields]

        #region [Constructors]

        public SwissTimingReplayerWithTimingServer(IDataStreamConfig config, Event ev, Session session, RaceItem raceStart, ILorroRixModel mdl, Guid instanceId)
        {
            _mdl = mdl;

            LorroRixSession = session;
            LorroRixEvent = ev;
            LorroRixRaceStart = raceStart;
            InstanceId = instanceId;

            // The `as` cast leaves Config null when the config passed in is not a
            // SwissTimingConfig.
            this.Config = config as ObjectData.DataStream.SwissTimingConfig;

            this._ignoredLogsWhenMovingCursor = new List<string>();
        }

        #endregion [Constructors]

        #region [Properties]

        public Session LorroRixSession { get; private set; }

        public Event LorroRixEvent { get; private set; }

        public RaceItem LorroRixRaceStart { get; private set; }

        public SwissTimingConfig Config { get; private set; }

        public Guid InstanceId { get; private set; }

        /// <summary>
        /// Returns the live dictionary itself, so callers see later rebuilds by
        /// PrepareDataToReplay.
        /// </summary>
        public Dictionary<long, List<RawReplayerMessage>> RawMessagesToReplay => _rawMessagesToReplay;

        public int Cursor
        {
            get { lock (_cursorLock) return _cursor; }
            set { lock (_cursorLock) _cursor = value; }
        }

        /// <summary>
        /// Key of the slot at Cursor after a jump, or 0 when the cursor has moved past the last
        /// slot.
        /// </summary>
        public long ReplayerPreviousRaceTime
        {
            get { lock (_replayerPreviousRaceTimeLock) return _replayerPreviousRaceTime; }
            set { lock (_replayerPreviousRaceTimeLock) _replayerPreviousRaceTime = value; }
        }

        /// <summary>
        /// True only while SetCursorAtRacetime is walking the slots; its finally block clears it
        /// even on failure.
        /// </summary>
        public bool IsMovingCursor
        {
            get { lock (_isMovingCursorLock) { return _isMovingCursor; } }
            private set { lock (_isMovingCursorLock) { _isMovingCursor = value; } }
        }

        /// <summary>
        /// Timestamp of the first slot after preparation, then of the first message of the cursor
        /// slot after each jump.
        /// </summary>
        public DateTime StartLogDatetime { get; private set; }

        public DateTime StartReplayLogDatetime { get; set; }

        #endregion [Properties]

        #region [eMethods]

        /// <summary>
        /// Returns the messages to replay in order up to the target race time, or null when nothing
        /// is prepared, when the position does not change, or when an error occurs.
        /// </summary>
        public IEnumerable<RawReplayerMessage> SetCursorAtRacetime(double racetime, Action cancelWaitForNextLog)
        {
            // Values of 1 ms or less snap to 0, which matches the first slot (key 0) and leaves
            // the cursor at 0.
            if (racetime <= 1d)
            {
                racetime = 0d;
            }

            if (_rawMessagesToReplay.IsNullOrEmpty()) { return null; }

            var ret = new List<RawReplayerMessage>();

            // Snapshot used to tell whether the jump moved at all.
            int initialCursor = this._cursor;

            IsMovingCursor = true;

            // The caller's wait is cancelled after the moving flag is raised and before any slot
            // is read.
            if (cancelWaitForNextLog != null)
            {
                cancelWaitForNextLog();
            }

            try
            {
                // The cast truncates fractional milliseconds: 1500.7 becomes 1500.
                var racetimeMilisec = (int)racetime;

                int cursor = 0;
                int lastSlotStart = 0;

                // The walk treats the slots as ascending by key, the order PrepareDataToReplay
                // added them; with keys 0, 200 and 500, a target of 200 stops with cursor 1 and
                // slot 0's messages, and a target of 300 reaches 500, steps back to cursor 1 and
                // drops slot 200's messages.
                foreach (var item in _rawMessagesToReplay)
                {
                    if (item.Key == racetimeMilisec) { break; }

                    // On overshoot the cursor steps back one slot, and the messages that slot
                    // added to ret are dropped.
                    if (item.Key > racetimeMilisec)
                    {
                        cursor -= 1;

                        // Clamp for an overshoot on the very first slot, where there is nothing to
                        // step back over.
                        if (cursor < 0) { cursor = 0; }

                        ret.RemoveRange(lastSlotStart, ret.Count - lastSlotStart);

                        break;
                    }

                    // Marks where this slot's messages start in ret, so an overshoot on the next
                    // slot can cut exactly them.
                    lastSlotStart = ret.Count;

                    if (!item.Value.IsNullOrEmpty())
                    {
                        foreach (var log in item.Value)
                        {
                            // Messages are matched on their ToString text; messages with empty
                            // text are skipped.
                            string data = log.Message?.ToString();

                            if (string.IsNullOrEmpty(data)) { continue; }

                            bool isIgnoredLog = false;

                            foreach (var firstWord in this._ignoredLogsWhenMovingCursor)
                            {
                                // A plain prefix test: firstWord "Foo" matches any text starting
                                // with {"Foo":.
                                if (data.StartsWith("{\"" + firstWord + "\":"))
                                {
                                    isIgnoredLog = true;

                                    break;
                                }
                            }

                            if (isIgnoredLog) { continue; }

                            ret.Add(log);
                        }
                    }

                    cursor += 1;
                }

                // With a target past the last key, the walk ends with cursor equal to the slot
                // count and ret holding every message.
                this.Cursor = cursor;

                // An unchanged position returns null, leaving the destination folder and the
                // timing properties as they were.
                if (cursor == initialCursor) { return null; }

                // The destination folder is emptied once the cursor moves so files written by the
                // earlier replay position do not mix with the state rebuilt here.
                this.CleanFolder(this._destFolder);

                // Reset first, so a cursor past the end leaves this at 0 and StartLogDatetime
                // unchanged.
                this.ReplayerPreviousRaceTime = 0;

                if (cursor >= 0 && cursor < this._rawMessagesToReplay.Count)
                {
                    // ElementAt walks the enumeration up to the index, matching the order the loop
                    // counted in.
                    var message = this._rawMessagesToReplay.ElementAt(cursor);

                    this.ReplayerPreviousRaceTime = message.Key;

                    // Slot lists are never empty as built by PrepareDataToReplay, so
                    // FirstOrDefault finds a message here.
                    this.StartLogDatetime = message.Value.FirstOrDefault().MessageDateTime;
                }

                return ret;
            }
            catch (Exception)
            {
                // Any exception, including a failed folder delete, ends the jump with null.
                return null;
            }
            finally
            {
                IsMovingCursor = false;
            }
        }

        public IEnumerable<RawReplayerMessage> WelcomeClient(Guid clientId)
        {
            // A new client receives no messages.
            return [];
        }

        public IEnumerable<RawReplayerMessage> HandleClientRequest(Guid clientId, string request)
        {
            // A null or empty request yields null; any other request yields an empty sequence.
            if (string.IsNullOrEmpty(request)) { return null; }

            try
            {
                return [];
            }
            catch (Exception)
            {
                return null;
            }
        }

        public IEnumerable<Guid> GetClientListToSendMessage(RawReplayerMessage result)
        {
            // Every message goes to the single recipient Guid.Empty.
            return new List<Guid> { Guid.Empty };
        }

        /// <summary>
        /// Deletes every subdirectory recursively and every file directly in the folder, keeping
        /// the folder itself; an empty or missing path does nothing, and delete errors propagate to
        /// the caller's catch.
        /// </summary>
        private void CleanFolder(string destFolderPath)
        {
            if (string.IsNullOrEmpty(destFolderPath) || !Directory.Exists(destFolderPath)) { return; }

            var dir = new DirectoryInfo(destFolderPath);

            var filesDir = dir.GetDirectories();

            if (!filesDir.IsNullOrEmpty())
            {
                foreach (var f in filesDir)
                {
                    f.Delete(true);
                }
            }

            var files = dir.GetFiles();

            if (!files.IsNullOrEmpty())
            {
                foreach (var f in files)
                {
                    f.Delete();
                }
            }
        }

        /// <summary>
        /// Rebuilds the slot dictionary from a compressed payload; returns true when at least one
        /// slot was built, otherwise false with err set where a reason is known.
        /// </summary>
        public bool PrepareDataToReplay(byte[] rawData, out string err)
        {
            err = null;

            if (rawData is null)
            {
                err = "There is no data to replay";

                return false;
            }

            // The dictionary is replaced before anything can fail, so a failed prepare leaves an
            // empty one and later jumps return null.
            this._rawMessagesToReplay = new Dictionary<long, List<RawReplayerMessage>>();

            try
            {
                var deserialize = RcSerializer.Instance.ByteArrayDecompressedToObject(rawData) as Tuple<string, string>;

                // Item1 is the folder read from and Item2 the folder written to.
                var sourceFolder = deserialize.Item1;
                var destFolder = deserialize.Item2;

                if (string.IsNullOrEmpty(sourceFolder) || !Directory.Exists(sourceFolder))
                {
                    err = "Unable to acces to the folder: " + (sourceFolder ?? string.Empty);

                    return false;
                }

                if (string.IsNullOrEmpty(destFolder) || !Directory.Exists(destFolder))
                {
                    err = "Unable to acces to the destination folder: " + (destFolder ?? string.Empty);

                    return false;
                }

                // The destination is emptied before loading, so output from a previous replay is
                // not reused.
                this.CleanFolder(destFolder);

                this._sourceFolder = sourceFolder;
                this._destFolder = destFolder;

                // err comes from the helper here; when it returns no messages, that value is what
                // the caller sees.
                var subMessages = SwissTimingHelper.LoadFolderToReplay(sourceFolder, destFolder, out err);

                if (subMessages.IsNullOrEmpty()) { return false; }

                DateTime? baseTime = null;

                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(SwEntryList));

                // The newest ENTRY_LIST_V_ message with a usable session wins, as the messages are
                // scanned from latest to earliest timestamp.
                foreach (var current in subMessages.Where(x => x.MessageCode == "ENTRY_LIST_V_").OrderByDescending(x => x.MessageDateTime))
                {
                    if (current.Message is not Tuple<string, string> msg) { continue; }

                    if (string.IsNullOrEmpty(msg.Item1)) { continue; }

                    // Item1 of the message pair goes to FileHelper.UnzipFile, whose text content
                    // is parsed as an SwEntryList.
                    var (content, _) = FileHelper.UnzipFile(msg.Item1);

                    if (string.IsNullOrEmpty(content)) { continue; }

                    using TextReader reader = new StringReader(content);

                    if (serializer.Deserialize(reader) is not SwEntryList entrList) { continue; }

                    // The session must carry a start time in the exact dd.MM.yyyy HH:mm:ss.fff
                    // form and past the fixed cutoff; otherwise the next entry list is tried.
                    if (entrList?.Session == null || string.IsNullOrWhiteSpace(entrList.Session.StartTimeString)
                        || !DateTime.TryParseExact(entrList.Session.StartTimeString, "dd.MM.yyyy HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime sessionDateTime)
                        || sessionDateTime <= new DateTime(2000, 1, 1)) { continue; }

                    // The base time is the message's own timestamp, not the parsed session start,
                    // which serves only as a check.
                    baseTime = current.MessageDateTime;

                    break;
                }

                if (baseTime == null || subMessages.IsNullOrEmpty()) { return false; }

                // Groups are visited in ascending timestamp order, so slots are added in ascending
                // key order and the base-time group becomes key 0.
                foreach (var group in subMessages.OrderBy(x => x.MessageDateTime).GroupBy(x => x.MessageDateTime, x => x).ToList())
                {
                    var replayerMessage = group?.ToList();

                    if (replayerMessage.IsNullOrEmpty()) { continue; }

                    // Messages before the chosen entry list are not replayed.
                    if (group.Key < baseTime) { continue; }

                    // Elapsed time truncated to whole milliseconds: a group 2.5 s after the base
                    // gets key 2500.
                    int racetime = (int)((group.Key - baseTime.Value).TotalMilliseconds);

                    if (racetime < 0) { continue; }

                    // Timestamps that truncate to the same millisecond, such as base plus 1000.3
                    // ms and plus 1000.7 ms, share slot 1000, and their messages are appended in
                    // arrival order.
                    if (!this._rawMessagesToReplay.ContainsKey(racetime))
                    {
                        // The first slot added is the base-time group, so StartLogDatetime becomes
                        // the base time.
                        if (this._rawMessagesToReplay.Count == 0) { this.StartLogDatetime = group.Key; }

                        this._rawMessagesToReplay.Add(racetime, replayerMessage);
                    }
                    else
                    {
                        var currentMessage = this._rawMessagesToReplay[racetime] ?? new List<RawReplayerMessage>();

                        currentMessage.AddRange(replayerMessage);

                        this._rawMessagesToReplay[racetime] = currentMessage;
                    }
                }

                return !this._rawMessagesToReplay.IsNullOrEmpty();
            }
            catch (Exception ex)
            {
                // Any exception is returned as its message in err, together with false.
                err = ex.Message;

                return false;
            }
        }

        #endregion [eMethods]
    }
}
