/*
 * Replays a recorded timing feed through the shared TslTimingBase conversion logic.
 * InitializeReplay must run first: it sets the output fifos plus fresh temporary and mapping
 * state, and OnReceiveMessage does nothing until then. PrepareDataToReplay turns a compressed
 * recording into timestamped RawReplayerMessage entries exposed by RawMessagesToReplay; a caller
 * then feeds each type and JSON body to OnReceiveMessage, which deserializes it and pushes the
 * converted results into the fifos. Session updates also release objects held in the temporary
 * fifo until the session start time was known.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroRix.IService;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Serializer;
using LorroRix.ObjectData.Types;
using System.Text.RegularExpressions;
using System.Globalization;
using LorroRix.StaticData;
using Atom.Core;
using Newtonsoft.Json;
using LorroRix.DataStream.Impl.TslTiming.DataModel;

namespace LorroRix.DataStream.Impl.TslTiming
{
    public class TslTimingReplayer : TslTimingBase, IReplayer
    {
        #region Member

        /// <summary>
        /// Parsed recording in input order; null until PrepareDataToReplay gets past its null
        /// check, and replaced by a new list on each such call.
        /// </summary>
        List<RawReplayerMessage> _rawMessagesToReplay;

        #endregion

        #region Constructor

        public TslTimingReplayer(Event ev, LorroRix.ObjectData.Session session, RaceItem raceStart, bool isFensatixStream, bool convertPassingTimeToTimeOfTheDay, ILorroRixModel mdl, Guid instanceId)
            : base(ev, session, raceStart, isFensatixStream, convertPassingTimeToTimeOfTheDay, instanceId, mdl)
        {
            // Auto-session settings are read once here; a null config leaves auto-session off and
            // the filter null.
            var cfg = mdl.ConfigMng.GetValue();
            IsSessionAutoEnabled = cfg?.AutoSessionEnabled ?? false;
            SessionAutoFilter = cfg?.AutoSessionFilter;
        }

        #endregion

        public IEnumerable<RawReplayerMessage> RawMessagesToReplay
        {
            get { return _rawMessagesToReplay; }
        }

        /// <summary>
        /// Must be called before OnReceiveMessage, which returns early while _fifos or _tempFifo is
        /// null. Each call starts a fresh temporary fifo and mapping table, zeroes the last passing
        /// and race times, and subscribes MapsChanged on the given fifos.
        /// </summary>
        public void InitializeReplay(FifoDataStream fifos)
        {
            _fifos = fifos;
            _fifos.MapsChanged += MapsChanged;
            _tempFifo = new TslTimingTemporyFifo();
            _mappingTables = new TslTimingMappingTables();
            _lastPassingTime = 0;
            _lastRaceTime = 0;
        }

        /// <summary>
        /// Returns false with err set when the input is null, decompresses to something other than
        /// a string, splits to nothing, or throws as a whole; a single message that throws is only
        /// logged and skipped, and the rest still load.
        /// </summary>
        public bool PrepareDataToReplay(byte[] rawData, out string err)
        {
            err = null;
            if (rawData == null)
            {
                err = "There is no data to replay";
                return false;
            }

            _rawMessagesToReplay = new List<RawReplayerMessage>();
            try
            {
                var messagesToReplay = RcSerializer.Instance.ByteArrayDecompressedToObject(rawData) as string;
                if (messagesToReplay == null)
                {
                    err = "There is no data to replay";
                    return false;
                }

                // The timestamp pattern is a capture group, so Regex.Split keeps each stamp as its
                // own piece: a recording of stamp;type;json pairs splits into an empty lead piece,
                // then stamp, body, stamp, body, each stamp still ending in ';'.
                var regEx = new Regex(@"([0-9]{4}-[0-9]{2}-[0-9]{2}\s[0-9]{2}:[0-9]{2}:[0-9]{2}.[0-9]{4};)", RegexOptions.IgnoreCase);
                var splittedMessages = regEx.Split(messagesToReplay);
                if (splittedMessages.IsNullOrEmpty())
                {
                    err = "There is no data to replay";
                    return false;
                }

                // MinValue means no stamp is waiting; a parsed stamp is held here until the next
                // piece, which becomes its body.
                DateTime currentTime = DateTime.MinValue;
                foreach (var msg in splittedMessages)
                {
                    try
                    {
                        if (string.IsNullOrWhiteSpace(msg))
                            continue;

                        // 25 characters is the stamp layout "yyyy-MM-dd HH:mm:ss.ffff" (24) plus
                        // its ';'. A piece of that length that fails to parse clears the waiting
                        // stamp and is then dropped by the check below.
                        if (msg.Length == 25)
                        {
                            if (!DateTime.TryParseExact(msg.TrimEnd(';'), "yyyy-MM-dd HH:mm:ss.ffff", CultureInfo.InvariantCulture, DateTimeStyles.None, out currentTime))
                                currentTime = DateTime.MinValue;
                            else
                                continue;
                        }

                        // Only a piece directly following a parsed stamp is kept; text before the
                        // first stamp, or a body after a dropped stamp, is skipped. Every branch
                        // resets currentTime, so one stamp dates at most one message.
                        if (currentTime != DateTime.MinValue)
                        {
                            // The body is "type;json": for "updateResult;{...}" splitIndex is 12,
                            // giving type "updateResult" and the JSON after the ';'. A missing ';'
                            // or one at index 0 drops the message.
                            var splitIndex = msg.IndexOf(";");
                            if (splitIndex <= 0)
                                currentTime = DateTime.MinValue;
                            else
                            {
                                var msgType   = msg.Substring(0, splitIndex);
                                // Only the first ';' splits, so any ';' inside the JSON stays
                                // intact; a trailing ';' gives an empty JSON string.
                                var jsonMsg   = msg.Substring(splitIndex + 1, msg.Length - (splitIndex + 1));
                                _rawMessagesToReplay.Add(new RawReplayerMessage(currentTime, msgType, jsonMsg));
                                currentTime = DateTime.MinValue;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        _internalLogger.Warn("PrepareDataToReplay : " + e.Message);
                    }
                }
                // True even when no message was recognised; the list is then simply empty.
                return true;
            }
            catch (Exception e)
            {
                err = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Unknown message types fall through the switch and are ignored. Any exception, JSON
        /// errors included, is logged and drops only this message, so the replay continues.
        /// </summary>
        public void OnReceiveMessage(DateTime receivedTimeUtc, string msgType, object msg)
        {
            if (msg == null || _fifos == null || _tempFifo == null)
                return;

            try
            {
                // The body is used through its ToString text; an empty text is ignored.
                var json = msg.ToString();
                if (string.IsNullOrEmpty(json))
                    return;
                switch (msgType)
                {
                    case "getSessionData":         HandleGetSessionData(json);            break;
                    case "getClassification":      HandleGetClassificationData(json);     break;
                    case "getClasses":             HandleGetClassesData(json);            break;
                    case "getIntermediatesTimes":  HandleGetIntermediatesTimes(json);     break;
                    case "getIntermediatesSpeeds": HandleGetIntermediatesSpeeds(json);    break;
                    case "getCompetitor":          HandleGetCompetitor(json);             break;
                    case "addIntermediate":
                        // The test looks at the whole JSON text, so any key or value containing
                        // "Speed" routes it to the speed type.
                        if (json.Contains("Speed"))
                        {
                            var intSpeed = JsonConvert.DeserializeObject<global::LorroRix.DataStream.Impl.TslTiming.DataModel.IntermediatesSpeed>(json);
                            if (intSpeed == null) return;
                            ConvertToSpeedAc(intSpeed, true, true);
                        }
                        else
                        {
                            var interTimes = JsonConvert.DeserializeObject<global::LorroRix.DataStream.Impl.TslTiming.DataModel.IntermediatesTimes>(json);
                            if (interTimes == null) return;
                            ConvertToIntermediateTime(interTimes, true, true);
                        }
                        break;
                    case "updateResult":
                        var classification = JsonConvert.DeserializeObject<global::LorroRix.DataStream.Impl.TslTiming.DataModel.Classification>(json);
                        if (classification == null)
                            return;
                        HandleClassification(classification);
                        break;
                    case "controlBroadcast":
                        var ctrl = JsonConvert.DeserializeObject<global::LorroRix.DataStream.Impl.TslTiming.DataModel.ControlBroadcast>(json);
                        if (ctrl == null)
                            return;
                        // A null conversion result queues nothing.
                        var raceMsg = ConvertToRaceMessage(ctrl);
                        if (raceMsg != null)
                            _fifos.AddRaceMessage(new List<RaceMessage>() { raceMsg });
                        break;
                    case "competitorPitOut":
                        var competitorPitOut = JsonConvert.DeserializeObject<global::LorroRix.DataStream.Impl.TslTiming.DataModel.CompetitorPitOut>(json);
                        if (competitorPitOut == null)
                            return;
                        ConvertToInOutTime(competitorPitOut, true, true);
                        break;
                    case "updateSession":
                        var session = JsonConvert.DeserializeObject<global::LorroRix.DataStream.Impl.TslTiming.DataModel.Session>(json);
                        if (session == null)
                            break;

                        // The first update, with no session held, is always taken. Later ones are
                        // ignored when they name another session ID or when the held session's
                        // stored state maps to RaceFinished, so a finished session stays frozen.
                        if (_tslSession != null && (_tslSession.ID != session.ID || (_tslSession.ID == session.ID && _mappingTables.GetRaceItem(_tslSession.State) == ItemType.RaceFinished)))
                            break;

                        var lastSessionStart = _tslSession?.ActualStart;
                        var actualStart = session.ActualStart;
                        // An update without ActualStart keeps the held start, which was already
                        // converted, so it is not passed through ConvertPassing twice; otherwise
                        // the new start, if any, is converted once here.
                        if (!actualStart.HasValue && lastSessionStart.HasValue)
                        {
                            session.ActualStart = lastSessionStart;
                            _tslSession = session;
                        }
                        else
                        {
                            _tslSession = session;
                            actualStart = _tslSession.ActualStart;
                            if (actualStart.HasValue)
                                _tslSession.ActualStart = ConvertPassing(actualStart.Value);
                        }

                        actualStart = session.ActualStart;
                        // _timeOffset is set once, to the wall-clock UTC time in Unix milliseconds
                        // when a start first becomes known; later updates never move it.
                        if (actualStart.HasValue && !_timeOffset.HasValue)
                            _timeOffset = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(DateTime.UtcNow);

                        var raceItems = ConvertToRaceItem(session);
                        if (!raceItems.IsNullOrEmpty())
                            _fifos.AddRaceItem(raceItems);

                        if (!session.TrackSectors.IsNullOrEmpty())
                        {
                            foreach (var sector in session.TrackSectors)
                                ConvertToSector(sector);
                        }

                        // manage missing objects
                        if (!_tslSession.ActualStart.HasValue)
                            break;

                        // With a start now known, objects held back for lack of one are converted;
                        // GetMissingActualStartObjects empties the buffer, so each is released
                        // once.
                        var lapTimes = new List<LapTime>();
                        var intTimes = new List<InterTime>();
                        var speeds = new List<SpeedAc>();
                        var inoutTimes = new List<InOutTime>();

                        // Types are matched exactly rather than by inheritance. Intermediates and
                        // speeds carry a passing time and get their race time derived; lap and
                        // in/out times carry a race time and get their passing time derived.
                        foreach (ITimeObject obj in _tempFifo.GetMissingActualStartObjects())
                        {
                            if (obj.GetType() == typeof(InterTime))
                            {
                                obj.RaceTime = ComputeRaceTime(obj.PassingTime, true);
                                intTimes.Add(obj as InterTime);
                            }
                            else if (obj.GetType() == typeof(SpeedAc))
                            {
                                obj.RaceTime = ComputeRaceTime(obj.PassingTime, true);
                                speeds.Add(obj as SpeedAc);
                            }
                            else if (obj.GetType() == typeof(LapTime))
                            {
                                obj.PassingTime = ComputePassingTime(obj.RaceTime);
                                lapTimes.Add(obj as LapTime);
                            }
                            else if (obj.GetType() == typeof(InOutTime))
                            {
                                obj.PassingTime = ComputePassingTime(obj.RaceTime);
                                inoutTimes.Add(obj as InOutTime);
                            }
                        }
                        // Each list goes to the fifos only when non-empty, as one batch per type.
                        if (!lapTimes.IsNullOrEmpty())
                            _fifos.AddLapTime(lapTimes);
                        if (!intTimes.IsNullOrEmpty())
                            _fifos.AddInterTime(intTimes);
                        if (!speeds.IsNullOrEmpty())
                            _fifos.AddSpeedAc(speeds);
                        if (!inoutTimes.IsNullOrEmpty())
                            _fifos.AddInOutTime(inoutTimes);
                        break;

                    case "updateSector":
                        HandleUpdateSector(json);
                        break;

                    // Accepted message types that have no effect during replay.
                    case "RemoveCompetitor":
                    case "removeClass":
                    case "updateClass":
                        break;
                }
            }
            catch (Exception e)
            {
                _internalLogger.Error(e.Message);
            }
        }
    }
}
