/*
 * Turns SwissTiming XML messages into LorroRix cars, drivers, race items, messages and timing
 * records, and queues them on shared output queues. Derived readers pass raw XML to HandleMessage,
 * which hands it under a lock to OnReceiveMessage; OnReceiveMessage deserializes it as an entry
 * list (session binding, race start, cars and drivers) or as an event list (messages, flags,
 * passings). Every feed timestamp goes through ConvertPassing, which applies the event's local
 * time offset and an optional time-of-day shift; race times are measured from the current
 * session's start. Passings are matched to cars through _fifos.MapCars, and a passing whose car is
 * not in that map is logged and skipped. State carried from one message to the next includes the
 * current SwSession, the race start item, the memorized time-of-day offset, the last Changes file
 * number and the error flags.
 */
using NLog;
using LorroRix.DataStream.Impl.SwissTiming.DataModel;
using LorroRix.IService;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Atom.Core;

namespace LorroRix.DataStream.Impl.SwissTiming
{
    /// <summary>
    /// Derived readers supply the transport and implement LogMessage and OnCxStatusChanged;
    /// decoding, conversion and change detection all happen in this base class.
    /// </summary>
    public abstract class SwissTimingBase : IAutoSessionSupported
    {
        #region Properties
        public Session LorroRixSession { get { return _lorroRixSession; } }
        public Event LorroRixEvent { get { return _lorroRixEvent; } }
        /// <summary>
        /// Set by the constructor or by CreateRaceStart. Once it is non-null, CreateRaceStart does
        /// nothing and ConvertSession formats the session start string from this item's PassingTime
        /// instead of from the feed's start time.
        /// </summary>
        public RaceItem? LorroRixRaceStart { get; set; }
        public IDataStreamConfig Config { get; set; }
        public bool ConvertPassingTimeToTimeOfTheDay { get { return _convertPassingTimeToTimeOfTheDay; } }
        #endregion

        #region Fields
        /// <summary>
        /// Model services: SrvEventSession saves the bound session, and SrvTimes supplies stored
        /// times for change detection and for pit-in lookups.
        /// </summary>
        protected readonly ILorroRixModel _mdl;

        /// <summary>
        /// Receives the converted cars through SetCars. ConvertEntry calls it without a null check,
        /// so it must be assigned before an entry list arrives; otherwise the exception is caught
        /// and logged there and no cars are stored.
        /// </summary>
        protected IServiceDataStreamBase _srvDataStreamBase;
        protected NLog.ILogger _internalLogger;
        /// <summary>
        /// Output queues and lookup maps (MapCars, MapDrivers, AutoSessionObject) that every
        /// converter writes to or reads from without a null check. It must be set before messages
        /// are handled.
        /// </summary>
        protected FifoDataStream? _fifos;
        /// <summary>
        /// Maps feed sector names to time or speed types and feed flag types to race item types. It
        /// also records each driver provider id with that driver's display name.
        /// </summary>
        protected SwissTimingMappingTables _mappingTables;
        protected volatile bool _stopping;
        /// <summary>
        /// Cleared at the start of each HandleMessage call. ConvertSession sets it when the session
        /// object is missing, cannot be saved or throws an exception.
        /// </summary>
        protected bool _hasError = false;
        protected string? _errorMsg;
        protected volatile DataStreamStatus _status;

        /// <summary>
        /// These two patterns recognise full-snapshot and update ZIP names, ignoring case.
        /// </summary>
        protected Regex _regExFullversionFiles;
        protected Regex _regExChangesFiles;
        protected Regex _regExVersionNumber;
        /// <summary>
        /// Set when the first FullVersion snapshot is converted. Every later FullVersion message is
        /// ignored after that.
        /// </summary>
        protected bool _firstFullVersionRead = false;

        //File numbering system
        protected int _lastChangesFileNumberRead = -1;

        private Session? _lorroRixSession;
        private Event? _lorroRixEvent;

        /// <summary>
        /// The session from the latest accepted entry list. ComputeRaceTime reads its start time,
        /// and CreateRaceStart reads its external id and name.
        /// </summary>
        private SwSession? _currentSwSession;
        private bool _convertPassingTimeToTimeOfTheDay;
        /// <summary>
        /// Milliseconds added to raw feed times in time-of-day mode. A value of 0 means the offset
        /// is not fixed yet, and ConvertPassing then either fixes it or works out a one-off value.
        /// </summary>
        private long _passingTimeToTimeOfTheDayOffset;
        private Guid _instanceId;

        /// <summary>
        /// Both serializers are built once and reused for every message, so repeated
        /// deserialization does not create them again.
        /// </summary>
        private XmlSerializer _entryListSerializer;
        private XmlSerializer _eventListSerializer;
        #endregion


        #region Constructor
        /// <summary>
        /// Keeps the session context (event, session, optional existing race start) and the
        /// conversion options, then builds the per-instance mapping tables, file-name patterns and
        /// serializers.
        /// </summary>
        protected SwissTimingBase(IDataStreamConfig config, Event ev, Session session, RaceItem? raceStart, bool convertPassingTimeToTimeOfTheDay, Guid instanceId, ILorroRixModel mdl)
        {
            _mdl = mdl;
            _instanceId = instanceId;

            Config = config;
            // With any other config type the field keeps its initializer value of true, because
            // field initializers run before the constructor body.
            if (Config is SwissTimingConfig swCfg)
                _convertPassingTimeToUtcWithEventLocalTimeOffset = swCfg.ConvertPassingTimeToUtcWithEventLocalTimeOffset;

            _lorroRixEvent = ev;
            _lorroRixSession = session;

            LorroRixRaceStart = raceStart;
            
            _convertPassingTimeToTimeOfTheDay = convertPassingTimeToTimeOfTheDay;

            _internalLogger = NLog.LogManager.GetLogger("DataStreamImpl");
            _mappingTables = new SwissTimingMappingTables();
            // The mapping tables are built once per instance. The GetPassingType and GetRaceItem
            // calls in the converters read from this same instance.
            _mappingTables.CreateInterAndSpeedMapping(10, 10);
            _regExFullversionFiles = new Regex(@"EVENT_LIST_TOTAL_V_[0-9]+.ZIP", RegexOptions.IgnoreCase);
            _regExChangesFiles = new Regex(@"EVENT_LIST_UPDATE_V_[0-9]+.ZIP", RegexOptions.IgnoreCase);
            // Matches the first run of digits in the string it is applied to.
            _regExVersionNumber = new Regex("[0-9]+");

            _entryListSerializer = new XmlSerializer(typeof(SwEntryList));
            _eventListSerializer = new XmlSerializer(typeof(SwEventList));
        }
        #endregion

        #region Handle message calll from ws
        /// <summary>
        /// When true, ConvertPassing subtracts the event's LocalTimeOffset from the session start,
        /// message, flag and passing times.
        /// </summary>
        private bool _convertPassingTimeToUtcWithEventLocalTimeOffset = true;

        /// <summary>
        /// Returns false in this class. ConvertSession switches to a newly detected session only
        /// when both this value and IsSessionAutoEnabled are true.
        /// </summary>
        public bool IsSessionAutoSupported
        {
            get { return false; }
        }

        public bool IsSessionAutoEnabled { get; set; }
        /// <summary>
        /// Compared, ignoring case, as a substring of "Competition Meeting Track" for a newly
        /// detected session. A null or blank filter matches every session.
        /// </summary>
        public string? SessionAutoFilter { get; set; }
        public Guid InstanceId { get { return _instanceId; } }
        #endregion

        protected abstract void LogMessage(DateTime receiveDateTime, string msgCode, string msg);

        /// <summary>
        /// A derived class may override this to return false; every Changes file is then processed
        /// whatever its number.
        /// </summary>
        public virtual bool CheckLastFileNumberRead { get { return true; } }

        /// <summary>
        /// Handles three exact message codes: "ENTRY_LIST_V_", "FullVersion" and "Changes". Any
        /// other code is ignored. Exceptions, including XML deserialization errors, are logged as
        /// warnings and swallowed, so one bad message does not stop the stream.
        /// </summary>
        public void OnReceiveMessage(DateTime receivedTimeUtc, string msgType, object msg, int fileNumber)
        {
            if (string.IsNullOrEmpty(msgType))
                return;

            string msgCode = msgType;
            // msg must be the XML text. Any object that is not a string becomes null here, and the
            // message is dropped by the check below.
            string xml = msg as string;

            if (string.IsNullOrWhiteSpace(xml) || string.IsNullOrWhiteSpace(msgCode))
                return;

            try
            {
                switch (msgCode)
                {
                    case "ENTRY_LIST_V_":
                        SwEntryList? entryList = null;
                        using (TextReader reader = new StringReader(xml))
                        {
                            entryList = _entryListSerializer.Deserialize(reader) as SwEntryList;
                        }

                        if (entryList != null)
                            ConvertEntryList(receivedTimeUtc, entryList);
                        break;

                    case "FullVersion":
                        // A snapshot is converted only once, and only when SrvTimes already
                        // reports data for the session. A snapshot that arrives before then is not
                        // marked as read, so a later snapshot can still be taken.
                        if (!_firstFullVersionRead && _mdl.SrvTimes.SessionHasData(_lorroRixSession.Id))
                        {
                            _firstFullVersionRead = true;

                            SwEventList? eventList = null;
                            using (TextReader reader = new StringReader(xml))
                            {
                                eventList = _eventListSerializer.Deserialize(reader) as SwEventList;
                            }

                            if (eventList != null)
                                ConvertEventList(receivedTimeUtc, eventList, true);
                        }
                        break;

                    case "Changes":

                        // For example, with 5 as the last number read, files 3 and 5 return here
                        // and file 6 goes on. A return here leaves the last number unchanged.
                        if (CheckLastFileNumberRead && _lastChangesFileNumberRead >= fileNumber)
                            return;

                        // The number is recorded before deserialization, so a file that fails to
                        // parse still counts as read and is not accepted again under the same
                        // number.
                        _lastChangesFileNumberRead = fileNumber;

                        SwEventList? changesEventList = null;
                        using (TextReader reader = new StringReader(xml))
                        {
                            changesEventList = _eventListSerializer.Deserialize(reader) as SwEventList;
                        }

                        if (changesEventList != null)
                            ConvertEventList(receivedTimeUtc, changesEventList);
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

        private object _handleMessageSyncLock = new object();
        /// <summary>
        /// Entry point for derived readers. The lock means that calls made through this method
        /// never run two conversions at once, so the race start, the memorized offset and the file
        /// number are updated in order. The error state is reset for each message.
        /// </summary>
        protected void HandleMessage(string msgCode, string xml, DateTime utcTimeStamp, int fileNumber)
        {
            lock (_handleMessageSyncLock)
            {
                _errorMsg = null;
                _hasError = false;

                if (string.IsNullOrEmpty(xml) || string.IsNullOrEmpty(msgCode))
                    return;

                OnReceiveMessage(utcTimeStamp, msgCode, xml, fileNumber);
            }
        }

        /// <summary>
        /// Deletes every file directly inside the folder, plus the .ZIP files in its FullVersion
        /// and Changes subfolders; the folders themselves are kept. The first failure is logged and
        /// skips the remaining deletions.
        /// </summary>
        protected void CleanLocalDirectory(string localReadFilesDirectory)
        {
            try
            {
                string[] currentLocalFiles = Directory.GetFiles(localReadFilesDirectory);
                foreach (string file in currentLocalFiles)
                {
                    File.Delete(file);
                }

                string currentLocalFullFilesDirectory = Path.Combine(localReadFilesDirectory, "FullVersion");
                if (Directory.Exists(currentLocalFullFilesDirectory))
                {
                    string[] currentLocalFullFiles = Directory.GetFiles(currentLocalFullFilesDirectory, "*.ZIP");
                    foreach (string file in currentLocalFullFiles)
                    {
                        File.Delete(file);
                    }
                }

                string currentLocalChangesFilesDirectory = Path.Combine(localReadFilesDirectory, "Changes");
                if (Directory.Exists(currentLocalChangesFilesDirectory))
                {
                    string[] currentLocalChangesFiles = Directory.GetFiles(currentLocalChangesFilesDirectory, "*.ZIP");
                    foreach (string file in currentLocalChangesFiles)
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("CleanLocalDirectory error: " + ex.Message);
            }

        }

        /// <summary>
        /// Returns the first run of digits as an int. For example, "EVENT_LIST_UPDATE_V_42.ZIP"
        /// gives 42. A name with no digits, or with digits too large for an int, gives -1.
        /// </summary>
        protected int ExtractVersionNumber(string fileName)
        {
            int result = -1;
            Match match = _regExVersionNumber.Match(fileName);
            // Regex.Match returns a failed Match rather than null. Its Value is then empty,
            // TryParse fails and the method falls through to -1.
            if (match != null)
            {
                if (int.TryParse(match.Value, out result))
                    return result;
            }

            return -1;
        }

        /// <summary>
        /// Returns the path that FileHelper.UnzipFile reports and logs that method's error text
        /// when it is not empty. The caller receives the returned value even when an error was
        /// logged.
        /// </summary>
        protected string UnzipFile(string localFolder, string zippedFile)
        {
            string extractedXmlFile = string.Empty;

            // Always extracts the TeamInfo.xml file with a fixed name
            string targetXmlFilename = "TeamInfo.xml";
            (extractedXmlFile, string errorMsg) = FileHelper.UnzipFile(localFolder, zippedFile, targetXmlFilename);

            if (string.IsNullOrEmpty(errorMsg) == false)
                _internalLogger.Warn(errorMsg);

            return extractedXmlFile;
        }

        #region Convert Methods

        /// <summary>
        /// Turns a feed timestamp in Unix milliseconds into the stored passing time. In time-of-day
        /// mode the value is first shifted by an offset to the current UTC clock. The event's local
        /// offset is then subtracted when applyEventLocalTimeOffset is true.
        /// </summary>
        private long ConvertPassing(long passingTime, bool memorizeConvertPassingTimeToTimeOfTheDay = false, bool applyEventLocalTimeOffset = true)
        {
            // For example, a LocalTimeOffset of +02:00 gives 7200000, so a raw 50000000 becomes
            // 42800000 outside time-of-day mode. A null offset, or the flag set to false,
            // subtracts nothing.
            long offsetEvtLocalTimeZone = (applyEventLocalTimeOffset && _lorroRixEvent.LocalTimeOffset != null) ? (long)(_lorroRixEvent.LocalTimeOffset.Value.TotalMilliseconds) : 0L;

            if (_convertPassingTimeToTimeOfTheDay)
            {
                long timeOffsetToUse = _passingTimeToTimeOfTheDayOffset;
                // Zero means no offset has been memorized yet. Once a non-zero value is memorized,
                // it is reused for every later call in this instance.
                if (_passingTimeToTimeOfTheDayOffset == 0L)
                {
                    if (memorizeConvertPassingTimeToTimeOfTheDay)
                    {
                        // Flags and passings memorize the offset. For example, with the clock at
                        // 10000000 and a first passing at 4000000, the offset is 6000000, and a
                        // later passing at 4500000 becomes 10500000 before the local offset is
                        // subtracted.
                        _passingTimeToTimeOfTheDayOffset = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(DateTime.UtcNow) - passingTime;
                        timeOffsetToUse = _passingTimeToTimeOfTheDayOffset;
                    }
                    else
                    {
                        // Messages and the session start pass false. Until an offset is fixed,
                        // they are aligned to the clock at the moment they are converted, without
                        // fixing it for later calls.
                        timeOffsetToUse = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(DateTime.UtcNow) - passingTime;
                    }
                }

                return passingTime + timeOffsetToUse - offsetEvtLocalTimeZone;
            }

            return passingTime - offsetEvtLocalTimeZone;
        }

        /// <summary>
        /// Difference in milliseconds between the passing time and the current session's
        /// StartTimeDatetime. For example, a passing at 1125000 with a start of 1000000 gives
        /// 125000. Without a session or a start above 0, the result is -1.
        /// </summary>
        private double ComputeRaceTime(long passingtime)
        {
            var startTimeRace = _currentSwSession?.StartTimeDatetime;
            if (startTimeRace == null || startTimeRace <= 0)
                return -1;

            return TimeSpan.FromMilliseconds(passingtime - startTimeRace.Value).TotalMilliseconds;
        }

        /// <summary>
        /// Adds the value as milliseconds to AtomConverter.EpochDateTimeStart. Values at or above
        /// 25000000000000 are not added, and the epoch start itself is returned.
        /// </summary>
        private DateTime UnixTimeStampMillisecondToUtcDateTime(long unixTimeStamp)
        {
            DateTime utcTime = AtomConverter.EpochDateTimeStart;
            if (unixTimeStamp < 25000000000000L)
                utcTime = utcTime.AddMilliseconds(unixTimeStamp).ToUniversalTime();

            return utcTime;
        }

        /// <summary>
        /// The session is handled before the entries so that the session binding and any race start
        /// exist before the cars are sent to SetCars.
        /// </summary>
        private void ConvertEntryList(DateTime receivedTimeUtc, SwEntryList entryList)
        {
            if (entryList == null)
                return;

            ConvertSession(receivedTimeUtc, entryList.Session);
            ConvertEntry(entryList.Entry);
        }

        /// <summary>
        /// Checks the feed session against the bound LorroRix session, binds and saves the external
        /// id on first use, keeps the feed session as current, and then sets its display start time
        /// and, if needed, the race start.
        /// </summary>
        private void ConvertSession(DateTime receivedTimeUtc, SwSession session)
        {
            string errMsg = "Invalid session object.";

            // A missing session sets the error state and leaves _currentSwSession, the binding and
            // the race start unchanged.
            if (session == null)
            {
                _hasError = true;
                _errorMsg = errMsg;
                return;
            }

            try
            {
                // Check Session match
                bool checkSession = this is IAutoSessionSupported srv && srv.IsSessionAutoEnabled && srv.IsSessionAutoSupported;
                // A bound session whose external id differs from the feed's means the feed has
                // moved to another session. Nothing from it is stored as current.
                if (LorroRixSession.ExternalId != null && LorroRixSession.ExternalId != session.GetExternalId())
                {
                    string newSessionTxt = $"{session.Competition ?? string.Empty} {session.Meeting ?? string.Empty} {session.Track ?? string.Empty}";
                    // For example, Competition "Cup", Meeting "Round1" and Track "Main" give "Cup
                    // Round1 Main", which matches the filter "round1". Null parts become empty, so
                    // the text always has two spaces.
                    bool isNewSessionMatchSessionFilter = string.IsNullOrWhiteSpace(this.SessionAutoFilter) || (string.IsNullOrWhiteSpace(newSessionTxt) == false && string.IsNullOrWhiteSpace(this.SessionAutoFilter) == false && newSessionTxt.Contains(this.SessionAutoFilter, StringComparison.CurrentCultureIgnoreCase));
                    if (checkSession && isNewSessionMatchSessionFilter)
                    {
                        // Flags the new session on the shared AutoSessionObject for the consumer
                        // of the queues, with a type guessed from its name by GetSessionType.
                        _fifos.AutoSessionObject.SessionType = GetSessionType(session.Session);
                        _fifos.AutoSessionObject.SessionName = session.Session;
                        _fifos.AutoSessionObject.IsNewDataStreamSessionDetected = true;
                    }
                    else
                        OnCxStatusChanged(new DataStreamStatusEventArgs(_status, "End of session Id (" + LorroRixSession.ExternalId + ") detected. Streaming is stopping.", true));

                    return;
                }


                // The first entry list binds the provider session id to the LorroRix session and
                // saves it.
                if (string.IsNullOrEmpty(LorroRixSession.ExternalId))
                {
                    // The binding happens only while ExternalId is null or empty. After that,
                    // every entry list must carry the same id or the branch above applies.
                    LorroRixSession.ExternalId = session.GetExternalId();

                    // A save error is logged and recorded in the error state, but conversion
                    // continues with the id already set in memory.
                    _mdl.SrvEventSession.SetSession(LorroRixSession, out string errorMsg);
                    if (string.IsNullOrEmpty(errorMsg) == false)
                    {
                        _internalLogger.Warn("ConvertSession updateSession error : " + errorMsg);
                        _hasError = true;
                        _errorMsg = errorMsg;
                    }
                }

                _currentSwSession = session;

                long? startTimeInRcTz = null;
                if (_currentSwSession != null)
                {
                    if (_currentSwSession.StartTimeDatetime.HasValue)
                        startTimeInRcTz = ConvertPassing(_currentSwSession.StartTimeDatetime.Value, false, _convertPassingTimeToUtcWithEventLocalTimeOffset);

                    if (startTimeInRcTz != null)
                        _currentSwSession.StartTimeString = UnixTimeStampMillisecondToUtcDateTime(startTimeInRcTz.Value).ToString("dd.MM.yyyy HH:mm:ss.fff");
                }

                // An existing race start wins: its PassingTime overrides the string set above, and
                // no new race start is created.
                if (LorroRixRaceStart != null)
                {
                    _currentSwSession.StartTimeString = UnixTimeStampMillisecondToUtcDateTime(LorroRixRaceStart.PassingTime).ToString("dd.MM.yyyy HH:mm:ss.fff");
                }
                else
                    CreateRaceStart(receivedTimeUtc, startTimeInRcTz);
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("ConvertSession error : " + ex.Message);
                _hasError = true;
                _errorMsg = ex.Message;
            }
        }

        /// <summary>
        /// Creates the single race start item the first time a usable start time is known. It is
        /// called from ConvertSession with the converted session start and from ConvertFlags with a
        /// Track-level green flag time. Start times not later than 2000-01-01 UTC are ignored.
        /// </summary>
        private void CreateRaceStart(DateTime receivedTimeUtc, long? sessionStartTime)
        {
            if (LorroRixRaceStart == null && _currentSwSession != null && sessionStartTime != null)
            {
                if (sessionStartTime.HasValue && sessionStartTime.HasValue && UnixTimeStampMillisecondToUtcDateTime(sessionStartTime.Value) > new DateTime(2000, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc))
                {
                    // ReceivedTime records when the message arrived, while PassingTime carries the
                    // converted start.
                    long receivedMs = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);

                    var raceStart = new RaceItem()
                    {
                        SessionId = LorroRixSession.Id,
                        ExternalId = _currentSwSession.GetExternalId(),
                        Name = _currentSwSession.Session,
                        PassingTime = sessionStartTime.Value,
                        RaceTime = 0d,
                        ItemType = ItemType.RaceStart,
                        ReceivedTime = receivedMs
                    };
                    // Setting the property first stops every later call, from any source, from
                    // adding a second race start.
                    LorroRixRaceStart = raceStart;
                    // The race start is queued with RaceTime 0, since it is the reference point.
                    _fifos.AddRaceItem(new[] { raceStart });
                    _currentSwSession.StartTimeString = UnixTimeStampMillisecondToUtcDateTime(LorroRixRaceStart.PassingTime).ToString("dd.MM.yyyy HH:mm:ss.fff");
                }
            }
        }

        /// <summary>
        /// Builds one Car per entry with a non-blank car number and replaces its driver list with
        /// the drivers from the entry. All the cars are then sent together through SetCars.
        /// </summary>
        private void ConvertEntry(IEnumerable<SwEntry> entries)
        {
            if (entries.IsNullOrEmpty())
                return;

            try
            {
                List<Car> cars = new List<Car>();
                foreach (var entry in entries)
                {
                    if (string.IsNullOrWhiteSpace(entry?.CarNumber))
                        continue;

                    Car car;
                    // For a known car, only TeamName is refreshed from the entry. Category, event,
                    // provider id and pit position stay as they were on the existing car.
                    if (_fifos.MapCars.TryGetValue(entry.CarNumber, out Car existingCar) && existingCar != null)
                    {
                        // Create writable copy from immutable object
                        car = existingCar.CreateWritableCopy<Car>();
                        car.TeamName = entry.Team;
                    }
                    else
                    {
                        // New cars use the car number as ProviderId and start with no pit
                        // position.
                        car = new Car()
                        {
                            CarNumber = entry.CarNumber,
                            Category = entry.Class,
                            EventId = this.LorroRixEvent.Id,
                            ProviderId = entry.CarNumber,
                            TeamName = entry.Team,
                            PitPosition = CarPitStopPosition.None
                        };
                    }

                    // The car's driver list is replaced by this list below, so drivers that are
                    // not listed in the current entry are removed from the car object.
                    var drvList = new List<Driver>();

                    // Adds or refreshes one driver under the provider id "{carNumber}_{index}".
                    // For example, car "7" with a driver Id of "2" gives "7_2". The lambda
                    // captures entry, car and drvList.
                    Action<SwDriver, int> ConvertDriver = (drv, index) =>
                    {
                        var drvProviderId = $"{entry.CarNumber}_{index}";
                        // An index of 0 or less, or one already added for this entry, is skipped.
                        // The first driver given with a particular index is the one kept.
                        if (index <= 0 || drvList.Any(x => x.ProviderId == drvProviderId))
                            return;

                        // First and last names are joined with a space. A missing part leaves a
                        // leading or trailing space.
                        string drvName = (drv.First ?? string.Empty) + " " + (drv.Last ?? string.Empty);
                        string? drvShort = drv.Short;

                        // A blank short name falls back to the last name, then to the first name.
                        // If both are missing or blank, the short name is null.
                        if (string.IsNullOrWhiteSpace(drvShort))
                        {
                            drvShort = drv.Last ?? drv.First;
                            if (string.IsNullOrWhiteSpace(drvShort))
                                drvShort = null;
                        }

                        // Short names are cut to three characters. For example, "Anderson" becomes
                        // "And".
                        if (!string.IsNullOrEmpty(drvShort) && drvShort.Length > 3)
                            drvShort = drvShort.Substring(0, 3);

                        // A driver already on the car with the same provider id is updated in
                        // place rather than replaced. Its short name changes only when the new one
                        // is not empty and differs from the old one, ignoring case.
                        var rcDriver = car.Drivers?.FirstOrDefault(d => d.ProviderId == drvProviderId);
                        if (rcDriver != null)
                        {
                            rcDriver.Name = drvName;
                            rcDriver.Order = index;

                            if (!string.IsNullOrEmpty(drvShort) && (string.IsNullOrEmpty(rcDriver.ShortName)
                                                                 || !rcDriver.ShortName.Equals(drvShort, StringComparison.InvariantCultureIgnoreCase)))
                            {
                                rcDriver.ShortName = drvShort;
                            }
                        }
                        else
                        {
                            // New drivers are created already marked as used, with Order taken
                            // from the index.
                            rcDriver = new Driver()
                            {
                                Name = drvName,
                                ProviderId = drvProviderId,
                                IsUsed = true,
                                Order = index,
                                ShortName = drvShort
                            };
                        }

                        drvList.Add(rcDriver);
                        // The name is recorded in the mapping table under the provider id, and a
                        // later entry overwrites an earlier one.
                        _mappingTables.MapDriverProviderId[drvProviderId] = drvName;
                    };

                    // Driver1 and Driver2 are converted whenever present, while Driver3 and
                    // Driver4 also need IsEmpty to be false. An Id that is not an integer is
                    // logged and that driver is skipped.
                    if (entry.Driver1 != null)
                    {
                        if (int.TryParse(entry.Driver1.Id, out int index))
                            ConvertDriver(entry.Driver1, index);
                        else
                            _internalLogger.Warn("Unable to read driver index for entry car " + entry.CarNumber + ", driver position in the list = 1");
                    }

                    if (entry.Driver2 != null)
                    {
                        if (int.TryParse(entry.Driver2.Id, out int index))
                            ConvertDriver(entry.Driver2, index);
                        else
                            _internalLogger.Warn("Unable to read driver index for entry car " + entry.CarNumber + ", driver position in the list = 2");
                    }

                    if (entry.Driver3 != null && entry.Driver3.IsEmpty == false)
                    {
                        if (int.TryParse(entry.Driver3.Id, out int index))
                            ConvertDriver(entry.Driver3, index);
                        else
                            _internalLogger.Warn("Unable to read driver index for entry car " + entry.CarNumber + ", driver position in the list = 3");
                    }

                    if (entry.Driver4 != null && entry.Driver4.IsEmpty == false)
                    {
                        if (int.TryParse(entry.Driver4.Id, out int index))
                            ConvertDriver(entry.Driver4, index);
                        else
                            _internalLogger.Warn("Unable to read driver index for entry car " + entry.CarNumber + ", driver position in the list = 4");
                    }

                    // Add drivers to the car
                    car.Drivers = drvList;

                    cars.Add(car);
                }

                if (cars.IsNullOrEmpty() == false)
                {
                    IEnumerable<string>? firstResult = null;
                    IEnumerable<string>? secondResult = null;
                    // The second argument is passed as true. The ref result lists are not used
                    // afterwards.
                    _srvDataStreamBase.SetCars(cars, true, ref firstResult, ref secondResult);
                }
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("ConvertEntry error : " + ex.Message);
            }
        }

        /// <summary>
        /// Messages are converted first, then flags, then passings. As a result, a flag can fix the
        /// time-of-day offset and create the race start before the passings in the same list are
        /// converted.
        /// </summary>
        private void ConvertEventList(DateTime receivedTimeUtc, SwEventList eventList, bool isFullVersion = false)
        {
            if (eventList == null)
                return;

            try
            {
                ConvertMessages(receivedTimeUtc, eventList.Messages, isFullVersion);
                ConvertFlags(receivedTimeUtc, eventList.Flags, isFullVersion);
                ConvertPassings(receivedTimeUtc, eventList.Passings, isFullVersion);
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("ConvertEventList error : " + ex.Message);
            }
        }

        /// <summary>
        /// Converts each operator message into a RaceMessage timed from its feed time, or from the
        /// time of receipt when the feed time is missing or not positive. All the messages are
        /// queued in one batch.
        /// </summary>
        private void ConvertMessages(DateTime receivedTimeUtc, IEnumerable<SwMessage> messages, bool isFullVersion)
        {
            if (messages.IsNullOrEmpty())
                return;

            try
            {
                long receivedMs = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);

                var toAdd = new List<RaceMessage>();
                foreach (var message in messages)
                {
                    long passingTime = 0L;
                    if (message.PassingDatetime != null && message.PassingDatetime > 0)
                        passingTime = ConvertPassing(message.PassingDatetime.Value, false, _convertPassingTimeToUtcWithEventLocalTimeOffset);

                    if (passingTime <= 0)
                        passingTime = receivedMs;

                    // ExternalId comes from the feed id, so later messages with the same id can be
                    // matched by downstream consumers.
                    var raceMessage = new RaceMessage()
                    {
                        ExternalId = message.ID.ToString(),
                        Message = message.MessageText,
                        PassingTime = passingTime,
                        RaceTime = ComputeRaceTime(passingTime),
                        SessionId = _lorroRixSession.Id,
                        ReceivedTime = receivedMs
                    };
                    toAdd.Add(raceMessage);
                }
                if (toAdd.Count > 0)
                    _fifos.AddRaceMessage(toAdd);
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("ConvertMessages error : " + ex.Message);
            }
        }

        /// <summary>
        /// Converts the flags the mapping table recognises into race items. A flag type that maps
        /// to Not_Defined is dropped, and a Track-level green flag may create the race start.
        /// </summary>
        private void ConvertFlags(DateTime receivedTimeUtc, IEnumerable<SwFlag> flags, bool isFullVersion)
        {
            if (flags.IsNullOrEmpty())
                return;

            try
            {
                long receivedMs = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);

                var toAdd = new List<RaceItem>();
                foreach (var flag in flags)
                {
                    var rcFlag = _mappingTables.GetRaceItem(flag.FlagType);
                    // Flag types the mapping table does not know, which map to Not_Defined, are
                    // dropped.
                    if (rcFlag != ItemType.Not_Defined)
                    {
                        long passingTime = 0L;
                        if (flag.PassingDatetime != null && flag.PassingDatetime > 0)
                        {
                            // Flag times memorize the time-of-day offset if it is not fixed yet.
                            passingTime = ConvertPassing(flag.PassingDatetime.Value, true, _convertPassingTimeToUtcWithEventLocalTimeOffset);

                            // Only a green flag whose FlagLevel is "Track", ignoring case, and
                            // which has a feed time, can create the race start. CreateRaceStart
                            // still ignores it when a race start already exists.
                            if (rcFlag == ItemType.GreenFlag && string.IsNullOrWhiteSpace(flag.FlagLevel) == false && flag.FlagLevel.Equals("Track", StringComparison.InvariantCultureIgnoreCase))
                                CreateRaceStart(receivedTimeUtc, passingTime);
                        }

                        if (passingTime <= 0)
                            passingTime = receivedMs;

                        // The name is the feed flag type, or the mapped type when the feed type is
                        // blank, followed by the level and index. For example, "Yellow", "Sector"
                        // and "3" give "Yellow Sector 3".
                        string rcFlagName = string.IsNullOrWhiteSpace(flag.FlagType) ? rcFlag.ToString() : flag.FlagType;
                        if (string.IsNullOrWhiteSpace(flag.FlagLevel) == false)
                            rcFlagName += " " + flag.FlagLevel;
                        if (string.IsNullOrWhiteSpace(flag.FlagIndex) == false)
                            rcFlagName += " " + flag.FlagIndex;

                        var raceFlag = new RaceItem()
                        {
                            ExternalId = flag.ID.ToString(),
                            ItemType = rcFlag,
                            Name = rcFlagName,
                            SessionId = LorroRixSession.Id,
                            PassingTime = passingTime,
                            RaceTime = ComputeRaceTime(passingTime),
                            SectorId = string.IsNullOrWhiteSpace(flag.FlagIndex) ? null : flag.FlagIndex,
                            ReceivedTime = receivedMs
                        };
                        toAdd.Add(raceFlag);
                    }
                }

                if (toAdd.Count > 0)
                    _fifos.AddRaceItem(toAdd);
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("ConvertFlags error : " + ex.Message);
            }
        }

        /// <summary>
        /// Sorts the passings, matches each one to a car, and sends it to the speed, lap,
        /// intermediate or pit converter according to its sector name. The results are collected in
        /// batch lists, with later records replacing earlier ones that have the same ExternalId,
        /// and each list is queued at the end.
        /// </summary>
        private void ConvertPassings(DateTime receivedTimeUtc, IEnumerable<SwPassing> passings, bool isFullVersion)
        {
            if (passings.IsNullOrEmpty())
                return;

            try
            {
                var speedLst = new List<SpeedAc>();
                var laptimesLst = new List<LapTime>();
                var intertimesLst = new List<InterTime>();
                var inoutLst = new List<InOutTime>();

                //Get existing data if FullVersion to check if we need to update the data in DB (if they changed)
                IEnumerable<SpeedAc> existingSpeeds = new SpeedAc[0];
                IEnumerable<LapTime> existingLaptimes = new LapTime[0];
                var existingIntertimes = new Dictionary<long, List<InterTime>>();
                IEnumerable<InOutTime> existingInOutTimes = new InOutTime[0];
                // For a snapshot, all stored speeds, laps, pit times and intermediates of the
                // session are loaded once, so each converter can skip records that have not
                // changed. A null result is treated as empty.
                if (isFullVersion)
                {
                    existingSpeeds = _mdl.SrvTimes.GetAllSpeedAcs(_lorroRixSession.Id, true) ?? new SpeedAc[0];
                    existingLaptimes = _mdl.SrvTimes.GetAllLapTimes(_lorroRixSession.Id, true) ?? new LapTime[0];
                    existingInOutTimes = _mdl.SrvTimes.GetAllInOutTimes(_lorroRixSession.Id, true) ?? new InOutTime[0];

                    var existingIntertimesAsEnumerable = _mdl.SrvTimes.GetAllInterTimes(_lorroRixSession.Id, true) ?? new InterTime[0];
                    // Stored intermediates are grouped by car id, which is the key the lap and
                    // intermediate converters look up.
                    foreach (var listForCar in existingIntertimesAsEnumerable.GroupBy(x => x.CarId))
                    {
                        var newInterTimes = listForCar?.ToList() ?? new List<InterTime>();
                        if (!existingIntertimes.ContainsKey(listForCar.Key))
                            existingIntertimes[listForCar.Key] = newInterTimes ?? new List<InterTime>();
                        else
                            existingIntertimes[listForCar.Key].AddRange(newInterTimes);
                    }
                }

                // Passings are sorted by their time string, so sector passings in the same batch
                // are handled before the finish-line passing of the same lap and can be used for
                // its last sector.
                foreach (var passing in passings.OrderBy(x => x.DateTimePassingString))
                {
                    long passingTime = 0L;
                    if (passing.PassingDatetime != null && passing.PassingDatetime > 0)
                        passingTime = ConvertPassing(passing.PassingDatetime.Value, true, _convertPassingTimeToUtcWithEventLocalTimeOffset);

                    // A passing with no usable time cannot be placed, so it is logged and skipped.
                    if (passingTime <= 0)
                    {
                        _internalLogger.Warn($"ConvertPassings error : The passingtime is empty for car {passing.CarNumber} and ID = {passing.ID}.");
                        continue;
                    }

                    if (string.IsNullOrWhiteSpace(passing.CarNumber) == false && _fifos.MapCars.TryGetValue(passing.CarNumber, out Car car))
                    {
                        // The tuple holds a time type and a speed type. When both are Not_Defined,
                        // the sector is unknown and the passing is skipped.
                        var passingType = _mappingTables.GetPassingType(passing.SectorName);
                        if (passingType.Item1 == TimeType.Not_Defined && passingType.Item2 == SpeedType.Not_Defined)
                        {
                            _internalLogger.Warn("ConvertPassings error : Unable to find the passing type with id " + passing.SectorName);
                            continue;
                        }

                        // ------- SPEED PASSING ------ //
                        if (passingType.Item2 != SpeedType.Not_Defined)
                        {
                            var spd = ConvertSpeedAc(receivedTimeUtc, car, passing, passingType.Item2, passingTime, isFullVersion, existingSpeeds);
                            if (spd != null)
                                speedLst.Add(spd);
                        }
                        // ------ END SPEED PASSING ----- //

                        // ------ OTHER PASSING ---------- //
                        else
                        {
                            switch (passingType.Item1)
                            {
                                case TimeType.Not_Defined:
                                    break;

                                case TimeType.FL:
                                    // The last-sector calculation must see both the stored
                                    // intermediates and those already collected in this batch.
                                    // Copies are merged here, so existingIntertimes itself is not
                                    // changed.
                                    var mergedIntertimes = new Dictionary<long, List<InterTime>>();
                                    foreach (var kv in existingIntertimes)
                                    {
                                        mergedIntertimes[kv.Key] = new List<InterTime>(kv.Value);
                                    }

                                    if (!intertimesLst.IsNullOrEmpty())
                                    {
                                        foreach (var itm in intertimesLst)
                                        {
                                            if (mergedIntertimes.TryGetValue(itm.CarId, out var list))
                                                list.Add(itm);
                                            else
                                                mergedIntertimes[itm.CarId] = new List<InterTime>() { itm };
                                        }
                                    }

                                    // The first item of the tuple is the lap. The second is a
                                    // computed last sector, which may be present even when the lap
                                    // is unchanged.
                                    var lapResult = ConvertLaptime(receivedTimeUtc, car, passing, TimeType.FL, passingTime, isFullVersion, existingLaptimes, mergedIntertimes);
                                    if (lapResult.Item1 != null)
                                        laptimesLst.Add(lapResult.Item1);

                                    if (lapResult.Item2 != null)
                                    {
                                        // A record with the same ExternalId already in the batch
                                        // is removed before the new one is added, so the last
                                        // version is kept.
                                        var existingSameInterTime = intertimesLst.FirstOrDefault(x => x.ExternalId == lapResult.Item2.ExternalId);
                                        if (existingSameInterTime != null)
                                            intertimesLst.Remove(existingSameInterTime);

                                        intertimesLst.Add(lapResult.Item2);
                                    }

                                    break;

                                case TimeType.OUT:
                                case TimeType.IN:
                                    // Pit passings are deduplicated in the batch by ExternalId, in
                                    // the same way as intermediates.
                                    var inout = ConvertInOutTime(receivedTimeUtc, car, passing, passingType.Item1, passingTime, inoutLst, isFullVersion, existingInOutTimes);
                                    if (inout != null)
                                    {
                                        var existingSameInout = inoutLst.FirstOrDefault(x => x.ExternalId == inout.ExternalId);
                                        if (existingSameInout != null)
                                            inoutLst.Remove(existingSameInout);

                                        inoutLst.Add(inout);
                                    }
                                    break;

                                default:
                                    // Every other time type is treated as an intermediate sector
                                    // time.
                                    var inter = ConvertInterTime(receivedTimeUtc, car, passing, passingType.Item1, passingTime, isFullVersion, existingIntertimes);
                                    if (inter != null)
                                    {
                                        var existingSameInterTime = intertimesLst.FirstOrDefault(x => x.ExternalId == inter.ExternalId);
                                        if (existingSameInterTime != null)
                                            intertimesLst.Remove(existingSameInterTime);

                                        intertimesLst.Add(inter);
                                    }
                                    break;
                            }
                        }
                        // ------ END OTHER PASSING ----- //
                    }
                    else
                    {
                        _internalLogger.Warn("ConvertPassings error : Unable to find the car with id " + passing.CarNumber);
                    }
                }

                if (inoutLst.Count > 0)
                {
                    // Pit durations are computed across the whole batch before queuing, and the
                    // batch is queued in order of passing time.
                    ComputePitStopTime(inoutLst);
                    _fifos.InOutTimes.Add(inoutLst.OrderBy(io => io.PassingTime));
                }

                // The lists are queued in the order pit times, laps, intermediates, speeds, each
                // only when it is not empty.
                if (laptimesLst.Count > 0)
                    _fifos.LapTimes.Add(laptimesLst);

                if (intertimesLst.Count > 0)
                    _fifos.InterTimes.Add(intertimesLst);

                if (speedLst.Count > 0)
                    _fifos.SpeedAcs.Add(speedLst);
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("ConvertPassings error : " + ex.Message);
            }
        }

        /// <summary>
        /// Builds an InterTime from a sector passing. If a stored record of the same car has the
        /// same ExternalId, its Id is copied so that the record is updated. Null is returned when
        /// all compared fields are equal, and also when the input is invalid or an exception
        /// occurs.
        /// </summary>
        private InterTime? ConvertInterTime(DateTime receivedTimeUtc, Car car, SwPassing passing, TimeType timeType, long passingTime, bool isFullVersion, Dictionary<long, List<InterTime>> existingInterTimes)
        {
            // The passing needs a positive time, a defined type, a sector time and a lap number
            // above 0.
            if (passing == null || passingTime <= 0 || timeType == TimeType.Not_Defined || passing.SectorTime == null || passing.LapNumber == null || passing.LapNumber.Value <= 0)
            {
                _internalLogger.Warn("ConvertInterTime error : Invalid InterTime passing " + passing.ToString());
                return null;
            }

            try
            {
                long drvId = -1;
                // A missing DriverIndex becomes 0. If the "{carNumber}_{index}" key is not in
                // MapDrivers, the driver id of index 1 is used.
                var driverKey = $"{car.CarNumber}_{passing.DriverIndex.GetValueOrDefault()}";
                if (!_fifos.MapDrivers.TryGetValue(driverKey, out drvId))
                {
                    // Fallback to index 1
                    _fifos.MapDrivers.TryGetValue(car.CarNumber + "_1", out drvId);
                }

                long receivedMs = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);
                var inter = new InterTime()
                {
                    CarId = car.Id,
                    ExternalId = passing.ID.ToString(),
                    LapNumber = passing.LapNumber.Value,
                    PassingTime = passingTime,
                    RaceTime = ComputeRaceTime(passingTime),
                    SessionId = _lorroRixSession.Id,
                    TimeType = timeType,
                    IntermediaryTime = passing.SectorTime.Value,
                    ReceivedTime = receivedMs
                };

                // Check if this intertime already exists and get its ID
                long carId = car.Id;
                InterTime? existingItem = null;

                // Only the given car's stored list is searched, so a match also requires the same
                // car.
                if (existingInterTimes != null && existingInterTimes.TryGetValue(carId, out var carInterTimes) && carInterTimes != null)
                {
                    // Look for an item with the same ExternalId
                    foreach (var item in carInterTimes)
                    {
                        if (item.ExternalId == passing.ID.ToString())
                        {
                            existingItem = item;
                            inter.Id = item.Id;
                            break;
                        }
                    }
                }


                // Check if data has changed (in addition to ID checking)
                if (existingItem != null)
                {
                    // Compare all important fields
                    if (inter.CarId == existingItem.CarId &&
                        inter.LapNumber == existingItem.LapNumber &&
                        inter.PassingTime == existingItem.PassingTime &&
                        inter.RaceTime == existingItem.RaceTime &&
                        inter.TimeType == existingItem.TimeType &&
                        inter.IntermediaryTime == existingItem.IntermediaryTime)
                        return null; // Data hasn't changed, no need to update
                }

                return inter;
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("ConvertInterTime error : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Builds an InOutTime for a pit IN or OUT passing, with InOut_Time left at 0 for
        /// ComputePitStopTime to fill in. Null is returned for invalid input, for an exception, or
        /// when a stored record with the same ExternalId has identical fields.
        /// </summary>
        private InOutTime? ConvertInOutTime(DateTime receivedTimeUtc, Car car, SwPassing passing, TimeType timeType, long passingTime, IEnumerable<InOutTime> inOutTimes, bool isFullVersion, IEnumerable<InOutTime> existingInOutTimes)
        {
            if (passing == null || passingTime <= 0 || timeType == TimeType.Not_Defined || passing.LapNumber == null || passing.LapNumber.Value <= 0)
            {
                _internalLogger.Warn("ConvertInOutTime error : Invalid INOUT passing " + passing.ToString());
                return null;
            }

            try
            {
                long drvId = -1;
                var driverKey = $"{car.CarNumber}_{passing.DriverIndex.GetValueOrDefault()}";
                if (!_fifos.MapDrivers.TryGetValue(driverKey, out drvId))
                {
                    // Fallback to index 1
                    _fifos.MapDrivers.TryGetValue(car.CarNumber + "_1", out drvId);
                }

                long receivedMs = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);
                var inout = new InOutTime()
                {
                    CarId = car.Id,
                    ExternalId = passing.ID.ToString(),
                    LapNumber = passing.LapNumber.Value,
                    PassingTime = passingTime,
                    RaceTime = ComputeRaceTime(passingTime),
                    SessionId = _lorroRixSession.Id,
                    TimeType = timeType,
                    InOut_Time = 0,
                    ReceivedTime = receivedMs
                };


                // Look for the inout time in existing data
                InOutTime? existingItem = null;
                // For a snapshot, the preloaded list is searched. For a Changes file, SrvTimes is
                // asked for this one external id.
                if (isFullVersion)
                {
                    long carId = car.Id;
                    if (existingInOutTimes != null && existingInOutTimes != null)
                    {
                        // Look for an item with the same ExternalId
                        foreach (InOutTime item in existingInOutTimes)
                        {
                            if (item.ExternalId == passing.ID.ToString())
                            {
                                existingItem = item;
                                inout.Id = item.Id;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    existingItem = _mdl.SrvTimes.GetInOutTimeByExternalId(_lorroRixSession.Id, passing.ID.ToString());
                }

                // When a stored match is found but not returned above, its Id has been copied only
                // in the snapshot case.
                if (existingItem != null)
                {
                    // Compare all important fields
                    if (inout.CarId == existingItem.CarId &&
                        inout.LapNumber == existingItem.LapNumber &&
                        inout.PassingTime == existingItem.PassingTime &&
                        inout.RaceTime == existingItem.RaceTime &&
                        inout.TimeType == existingItem.TimeType)
                        return null; // Data hasn't changed, no need to update
                }

                return inout;
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("ConvertInOutTime error : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// For each OUT record, sets InOut_Time to the time elapsed since the car's latest pit IN
        /// at or before it. That IN is searched for both in the same batch and through SrvTimes,
        /// and the later of the two is used.
        /// </summary>
        private void ComputePitStopTime(IEnumerable<InOutTime> inOutTimes)
        {
            if (inOutTimes.IsNullOrEmpty())
                return;

            foreach (var inout in inOutTimes)
            {
                if (inout.TimeType == TimeType.OUT)
                {
                    long? passingTimeInFilledFormat = null;
                    foreach (var io in inOutTimes)
                    {
                        // For example, with IN records at 1000 and 4000 and an OUT at 31000 for
                        // the same car, the IN at 4000 is chosen and InOut_Time becomes 27000.
                        if (io.CarId == inout.CarId && io.TimeType == TimeType.IN && inout.PassingTime >= io.PassingTime)
                        {
                            if (passingTimeInFilledFormat == null)
                                passingTimeInFilledFormat = io.PassingTime;
                            else if (passingTimeInFilledFormat.Value < io.PassingTime)
                                passingTimeInFilledFormat = io.PassingTime;
                        }
                    }

                    //If passing not found here. Search in SRV. Time, it may have been found earlier
                    long? passingTimeInDb = _mdl.SrvTimes.GetClosestPitInSmallerThanGivenPassingTime(inout.CarId, inout.SessionId, inout.PassingTime);
                    // A missing result counts as 0 on either side. If neither side finds an IN,
                    // InOut_Time stays 0.
                    long passingTimeToUse = Math.Max(passingTimeInDb.GetValueOrDefault(), passingTimeInFilledFormat.GetValueOrDefault());

                    inout.InOut_Time = passingTimeToUse > 0 ? (inout.PassingTime - passingTimeToUse) : 0;
                }



            }
        }

        /// <summary>
        /// Builds the LapTime for a finish-line passing and, through ComputeLastInterTime, a
        /// possible closing sector. A stored lap with the same ExternalId and identical fields
        /// suppresses the lap but not the sector.
        /// </summary>
        private (LapTime?, InterTime?) ConvertLaptime(DateTime receivedTimeUtc, Car car, SwPassing passing, TimeType timeType, long passingTime, bool isFullVersion, IEnumerable<LapTime> existingLaptimes, Dictionary<long, List<InterTime>> existingInterTimes)
        {
            InterTime? lastSector = null;

            if (passing == null || passingTime <= 0 || timeType == TimeType.Not_Defined || passing.LapTime == null || passing.LapNumber == null || passing.LapNumber.Value <= 0)
            {
                _internalLogger.Warn("ConvertLaptime error : Invalid Laptime passing " + passing.ToString());
                return (null, null);
            }

            try
            {
                long drvId = -1;
                var driverKey = $"{car.CarNumber}_{passing.DriverIndex.GetValueOrDefault()}";
                if (!_fifos.MapDrivers.TryGetValue(driverKey, out drvId))
                {
                    // Fallback to index 1
                    _fifos.MapDrivers.TryGetValue(car.CarNumber + "_1", out drvId);
                }

                long receivedMs = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);
                // The lap always has TimeType FL, LapType Out_In and IsUsed set to true. Its
                // driver comes from the same MapDrivers lookup with its fallback to index 1.
                var laptime = new LapTime()
                {
                    CarId = car.Id,
                    DriverId = drvId,
                    ExternalId = passing.ID.ToString(),
                    LapNumber = passing.LapNumber.Value,
                    PassingTime = passingTime,
                    RaceTime = ComputeRaceTime(passingTime),
                    SessionId = LorroRixSession.Id,
                    Laptime = passing.LapTime.Value,
                    TimeType = TimeType.FL,
                    LapType = LapType.Out_In,
                    IsUsed = true,
                    ReceivedTime = receivedMs
                };

                // The last sector is computed before the change check, so it is returned even when
                // the lap itself has not changed.
                lastSector = ComputeLastInterTime(receivedTimeUtc, car, passing, passingTime, laptime.Laptime, isFullVersion, existingInterTimes);

                // The compared fields include DriverId and LapType. A change in any compared field
                // leaves the copied Id in place, so the stored lap is updated.
                if (existingLaptimes != null)
                {
                    LapTime? existingItem = null;

                    // Look for an item with the same ExternalId
                    foreach (LapTime item in existingLaptimes)
                    {
                        if (item.ExternalId == passing.ID.ToString())
                        {
                            existingItem = item;
                            laptime.Id = item.Id;
                            break;
                        }
                    }

                    // Check if data has changed
                    if (existingItem != null && laptime.CarId == existingItem.CarId && laptime.DriverId == existingItem.DriverId && laptime.LapNumber == existingItem.LapNumber && laptime.PassingTime == existingItem.PassingTime && laptime.RaceTime == existingItem.RaceTime && laptime.TimeType == existingItem.TimeType && laptime.Laptime == existingItem.Laptime && laptime.LapType == existingItem.LapType)
                        return (null, lastSector); // Data hasn't changed
                }

                return (laptime, lastSector);
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("ConvertLaptime error : " + ex.Message);
                return (null, null);
            }
        }

        /// <summary>
        /// Builds the closing sector of a lap as the lap time minus the known intermediates of that
        /// lap. The sector type is one past the highest type seen, and the sector is created only
        /// when the remaining time is more than 5000.
        /// </summary>
        private InterTime? ComputeLastInterTime(DateTime receivedTimeUtc, Car car, SwPassing passing, long passingTime, double laptime, bool isFullVersion, Dictionary<long, List<InterTime>>? existingInterTimes)
        {
            if (car == null || passing == null || passingTime <= 0 || laptime <= 0)
                return null;

            InterTime? waitedIntertime = null;
            long carId = car.Id;
            long sessionId = _lorroRixSession.Id;
            var lapNumber = passing.LapNumber.Value;
            var indermediateTimes = new SortedList<long, InterTime>();

            // Get existing intertimes from our existingIntertimes dictionary
            if (existingInterTimes != null && existingInterTimes.TryGetValue(carId, out var carInterTimes))
            {
                foreach (var item in carInterTimes)
                {
                    // Ensure the inter times corresponds to the same session.
                    // Some drivers don't have the same session id
                    if (item.SessionId == sessionId && item.LapNumber == lapNumber && !indermediateTimes.Any(x => x.Value.TimeType == item.TimeType) && !indermediateTimes.ContainsKey(item.PassingTime))
                        indermediateTimes.Add(item.PassingTime, item);
                }
            }

            // If not full version. Check also the database, with only laptimes already sent
            if (isFullVersion == false)
            {
                // For Changes files, the intermediates already stored for this car, session and
                // lap are also included, with the same duplicate rules.
                var storedInterTimes = _mdl.SrvTimes.GetInterTimesByCarSessionAndLapNumber(carId, sessionId, lapNumber);
                if (!storedInterTimes.IsNullOrEmpty())
                {
                    foreach (var item in storedInterTimes)
                    {
                        if (!indermediateTimes.Any(x => x.Value.TimeType == item.TimeType) && !indermediateTimes.ContainsKey(item.PassingTime))
                            indermediateTimes.Add(item.PassingTime, item);
                    }
                }
            }

            if (!indermediateTimes.IsNullOrEmpty())
            {
                double sumIntermediaryTimes = 0;
                var lastTimeType = TimeType.FL;
                double allInterTimeSum = 0;

                foreach (var interTime in indermediateTimes.Values)
                {
                    // The type starts at FL and rises to the highest intermediate type, so the new
                    // sector follows all known sectors.
                    if (lastTimeType < interTime.TimeType)
                        lastTimeType = interTime.TimeType;

                    allInterTimeSum += interTime.IntermediaryTime;
                }

                // For example, a lap of 90000 with intermediates of 30000 and 28000 leaves 32000,
                // which is above 5000, so a sector is created.
                sumIntermediaryTimes = laptime - allInterTimeSum;
                lastTimeType = lastTimeType + 1;

                if (sumIntermediaryTimes > 5000)
                {
                    // The synthetic passing gets a new Guid as its ID, which becomes the
                    // ExternalId of the produced InterTime. It keeps the lap, driver index and
                    // time string of the finish passing.
                    var lastSwSector = new SwPassing()
                    {
                        ID = Guid.NewGuid(),
                        CarNumber = car.CarNumber,
                        DateTimePassingString = passing.DateTimePassingString,
                        DriverIndex = passing.DriverIndex,
                        LapNumber = passing.LapNumber,
                        SectorTime = sumIntermediaryTimes,
                        SectorName = lastTimeType.ToString()
                    };
                    // Going through ConvertInterTime applies the same validation and change check
                    // as real sector passings.
                    waitedIntertime = ConvertInterTime(receivedTimeUtc, car, lastSwSector, lastTimeType, passingTime, isFullVersion, existingInterTimes);
                }
            }

            return waitedIntertime;
        }

        /// <summary>
        /// Builds a SpeedAc with the velocity as a float. For a snapshot, a stored record with the
        /// same ExternalId and equal fields gives null and a changed one keeps its Id. Changes
        /// files are not compared.
        /// </summary>
        private SpeedAc? ConvertSpeedAc(DateTime receivedTimeUtc, Car car, SwPassing passing, SpeedType speedType, long passingTime, bool isFullVersion, IEnumerable<SpeedAc> existingSpeeds)
        {
            if (passing == null || passingTime <= 0 || speedType == SpeedType.Not_Defined || passing.Velocity == null || passing.LapNumber == null || passing.LapNumber.Value <= 0)
            {
                _internalLogger.Warn("ConvertSpeedAc error : Invalid Speed passing " + passing.ToString());
                return null;
            }

            try
            {
                long receivedMs = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(receivedTimeUtc);
                var speed = new SpeedAc()
                {
                    CarId = car.Id,
                    ExternalId = passing.ID.ToString(),
                    LapNumber = passing.LapNumber.Value,
                    PassingTime = passingTime,
                    RaceTime = ComputeRaceTime(passingTime),
                    SessionId = _lorroRixSession.Id,
                    SpeedAcInfo = (float)passing.Velocity.Value,
                    SpeedAcType = speedType,
                    ReceivedTime = receivedMs
                };

                if (isFullVersion)
                {
                    long carId = car.Id;
                    // Look for the speed in existing database data
                    SpeedAc? existingItem = null;
                    foreach (var item in existingSpeeds)
                    {
                        if (item.ExternalId == passing.ID.ToString())
                        {
                            existingItem = item;
                            speed.Id = item.Id;
                            break;
                        }
                    }

                    // Check if data has changed
                    if (existingItem != null && speed.CarId == existingItem.CarId && speed.LapNumber == existingItem.LapNumber && speed.PassingTime == existingItem.PassingTime && speed.RaceTime == existingItem.RaceTime && speed.SpeedAcType == existingItem.SpeedAcType && speed.SpeedAcInfo == existingItem.SpeedAcInfo)
                        return null; // Data hasn't changed
                }

                return speed;
            }
            catch (Exception ex)
            {
                _internalLogger.Warn("ConvertSpeedAc error : " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Guesses a session type from its name, ignoring case, and checks race, then
        /// qualification, then practice, warmup or free. For example, "Race Qualifying" gives Race
        /// because that check comes first.
        /// </summary>
        private SessionType GetSessionType(string session)
        {
            if (string.IsNullOrWhiteSpace(session))
                return SessionType.Not_Defined;

            if (session.Contains("race", StringComparison.InvariantCultureIgnoreCase))
                return SessionType.Race;

            if (session.Contains("qualif", StringComparison.InvariantCultureIgnoreCase))
                return SessionType.Qualification;

            if (session.Contains("practice", StringComparison.InvariantCultureIgnoreCase) || session.Contains("warmup", StringComparison.InvariantCultureIgnoreCase) || session.Contains("free", StringComparison.InvariantCultureIgnoreCase))
                return SessionType.Practice;

            return SessionType.Not_Defined;
        }

        #endregion

        /// <summary>
        /// Raised when ConvertSession detects a different session that is not taken over
        /// automatically. The event argument then carries the current status and a stopping
        /// message.
        /// </summary>
        protected abstract void OnCxStatusChanged(DataStreamStatusEventArgs args);
    }
}
