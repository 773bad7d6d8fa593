/*
 * Estimates where a car is on the current track. It gives either a distance along the track,
 * computed from the car's last timing passage and a reference lap time, or GPS coordinates taken
 * from live or recorded GPS data. Incoming MVP messages drive all state: track and property
 * messages rebuild the KML data, the distance profile and the timing-point table, while event and
 * property messages reload each car's last timing object for the current session. Timing and GPS
 * messages update the per-car last time and last GPS. A track must be set before times are
 * registered, because only times whose type is in the timing-point table are kept.
 * GetCarGpsPositionAt requests missing GPS info and remembers, per car, the lap ids it last asked
 * for.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.Initialization;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LorroRix.Client.ModelMetier.Service
{
    public class ServiceCalculationPosition : Service<LorroRixClientModel>, IServiceCalculationPosition
    {
        /// <summary>
        /// Car id mapped to the lap time ids last requested by _AskMissingGpsList; it is cleared
        /// when the current event changes, so requests for a new event are not suppressed.
        /// </summary>
        private readonly Dictionary<long, List<long>> _posCarsGpsRequestData = new Dictionary<long, List<long>>();

        /// <summary>
        /// Timing type mapped to the distance-profile entry nearest to the start of its track
        /// section. Besides giving positions, it also decides which timing types
        /// _CheckAndSetLastITimeObject accepts.
        /// </summary>
        private readonly Dictionary<TimeType, DistanceData> _listTimeTypes;
        /// <summary>
        /// Normalized distances of intermediary and OUT timing points only, kept sorted ascending
        /// for the backward search in _TimeTypeToDistance.
        /// </summary>
        private readonly List<double> _listDistances;

        /// <summary>
        /// Relative file names appended to the local application data path; the track's KML and
        /// distance bytes are written there before the data managers load them.
        /// </summary>
        private const string CstPathAppDataForKml = @"\TmpKmlFile.kml";
        private const string CstPathAppDataForDis = @"\TmpDisFile.dis";
        private DataManagerKml _dataManagerKml;
        public ILastITimeObjectManager LastITimeObjectManager => Mdl.LastITimeObjectManager;
        public DataManagerKml DataManagerKml => _dataManagerKml;
        public DataManagerDis DataManagerDis => _dataManagerDis;
        public string FullPathKml => PathTools.GetApplicationLocalAppDataPath(CstPathAppDataForKml, false);
        public string FullPathDis => PathTools.GetApplicationLocalAppDataPath(CstPathAppDataForDis, false);
        public ILastGpsManager LastGpsManager => Mdl.LastGpsManager;

        private Track _currentTrack;
        public Track CurrentTrack => _currentTrack;
        private DataManagerDis _dataManagerDis;
        /// <summary>
        /// Track length read from the loaded KML, used to scale a normalized distance; it is only
        /// assigned when the track has KML bytes, otherwise the earlier value remains.
        /// </summary>
        private double _trackLength;

        public ServiceCalculationPosition()
        {
            _dataManagerKml = new DataManagerKml();
            _dataManagerDis = new DataManagerDis();

            _listTimeTypes = new Dictionary<TimeType, DistanceData>();

            _listDistances = new List<double>();

            // Each message subscribed here has a case in OnMvpMsgreceived.
            SubscribeMvpMsg(MvpMessage.M_PROPERTY_CHANGE_CONFIRM);
            SubscribeMvpMsg(MvpMessage.M_PROPERTY_CHANGE_CANCEL);
            SubscribeMvpMsg(MvpMessage.M_GETDBVALUES_PRACTICE);
            SubscribeMvpMsg(MvpMessage.M_CURRENT_EVENT_UPDATED);
            SubscribeMvpMsg(MvpMessage.M_SET_LAPTIMES);
            SubscribeMvpMsg(MvpMessage.M_SET_INTERTIMES);
            SubscribeMvpMsg(MvpMessage.M_SET_INOUTTIMES);
            SubscribeMvpMsg(MvpMessage.M_SEND_GPS);
            SubscribeMvpMsg(MvpMessage.M_SET_TRACKS);
            SubscribeMvpMsg(MvpMessage.M_PROPERTY_LAPTIME_MODE);
        }

        #region IService implementation

        /// <summary>
        /// Dispatches subscribed messages to state updates; any exception is logged as a warning
        /// and not rethrown, so one bad message leaves earlier state in place.
        /// </summary>
        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                switch (message)
                {
                    case MvpMessage.M_GETDBVALUES_PRACTICE:
                    case MvpMessage.M_PROPERTY_LAPTIME_MODE:
                        // Passing null makes _SetCurrentTrack fetch the current event's track from
                        // SrvTrack.
                        _SetCurrentTrack(null);
                        break;

                    case MvpMessage.M_CURRENT_EVENT_UPDATED:
                        _LoadAllLastTimes();
                        _posCarsGpsRequestData.Clear();
                        break;

                    case MvpMessage.M_SET_TRACKS:
                        // Only the first track whose ParentId equals the current event id is
                        // applied; if none matches, the current track is left unchanged.
                        if (args is WcfMsgSetTracks.Results res && res.Tracks != null)
                        {
                            long curEvtId = Mdl.SrvContextSelector.CurrentEventId;
                            foreach (var track in res.Tracks)
                            {
                                if (track.ParentId == curEvtId)
                                {
                                    _SetCurrentTrack(track);
                                    break;
                                }
                            }
                        }
                        break;

                    case MvpMessage.M_PROPERTY_CHANGE_CONFIRM:
                    case MvpMessage.M_PROPERTY_CHANGE_CANCEL:
                        // The track is only reloaded when none is loaded yet, but last times are
                        // always reloaded.
                        if (_currentTrack == null)
                        {
                            _SetCurrentTrack(null);
                        }
                        _LoadAllLastTimes();
                        break;

                    case MvpMessage.M_SET_LAPTIMES:
                        // Retired updates are skipped, so they never replace a car's last timing
                        // object.
                        if (args is WcfMsgSetLapTimes.Results resLap &&
                            resLap.LapTimes != null &&
                            !resLap.IsRetiredUpdate)
                        {
                            foreach (var lt in resLap.LapTimes)
                            {
                                _CheckAndSetLastITimeObject(lt, lt.TimeType);
                            }
                        }
                        break;

                    case MvpMessage.M_SET_INTERTIMES:
                        if (args is WcfMsgSetInterTimes.Results resInter &&
                            resInter.InterTimes != null)
                        {
                            foreach (var tt in resInter.InterTimes)
                            {
                                _CheckAndSetLastITimeObject(tt, tt.TimeType);
                            }
                        }
                        break;

                    case MvpMessage.M_SET_INOUTTIMES:
                        if (args is WcfMsgSetInOutTimes.Results resInOut &&
                            resInOut.InOutTimes != null)
                        {
                            foreach (var tt in resInOut.InOutTimes)
                            {
                                _CheckAndSetLastITimeObject(tt, tt.TimeType);
                            }
                        }
                        break;

                    case MvpMessage.M_SEND_GPS:
                        if (args is WcfMsgSendGps.Results resGps &&
                            resGps.GpsList != null)
                        {
                            foreach (var gps in resGps.GpsList)
                            {
                                LastGpsManager.SetLastGps(gps);
                            }
                        }
                        break;
                }

            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + " - MsgReceived() error : " + ex.Message);
            }
        }

        #endregion //IService implementation

        #region IServiceCalculationPosition Implementation

        /// <summary>
        /// Returns the car's distance along the track (normalized position times _trackLength), or
        /// NaN when there is no usable last time, timing point, lap time or profile entry. The car
        /// is placed at its last timing point's profile index and moved forward by the time elapsed
        /// since that passage.
        /// </summary>
        public double GetCarPositionAt(long carId, double raceTime, bool limitPosition)
        {
            try
            {
                // raceTime is compared with the timing objects' RaceTime and later divided by
                // 1000, so it is in milliseconds.
                if (carId < 0 || raceTime <= 0)
                {
                    return double.NaN;
                }


                int lapNumber = 0;
                double delta = 0;

                DistanceData dataTimeType = default(DistanceData);

                // retrieve last time
                var lastTimeItem = LastITimeObjectManager.GetLastITimeObject(carId);
                TimeType timeType = TimeType.Not_Defined;
                if (lastTimeItem != null)
                {
                    // The three branches do the same work for InterTime, LapTime and InOutTime; a
                    // timing type missing from _listTimeTypes gives NaN.
                    if (lastTimeItem is InterTime inter)
                    {
                        lapNumber = inter.LapNumber;
                        delta = raceTime - inter.RaceTime;
                        if (!_listTimeTypes.TryGetValue(inter.TimeType, out dataTimeType))
                        {
                            return double.NaN;
                        }
                        timeType = inter.TimeType;
                    }
                    else if (lastTimeItem is LapTime lap)
                    {
                        lapNumber = lap.LapNumber;
                        delta = raceTime - lap.RaceTime;
                        if (!_listTimeTypes.TryGetValue(lap.TimeType, out dataTimeType))
                        {
                            return double.NaN;
                        }
                        timeType = lap.TimeType;
                    }
                    else if (lastTimeItem is InOutTime inOut)
                    {
                        lapNumber = inOut.LapNumber;
                        delta = raceTime - inOut.RaceTime;
                        if (!_listTimeTypes.TryGetValue(inOut.TimeType, out dataTimeType))
                        {
                            return double.NaN;
                        }
                        timeType = inOut.TimeType;
                    }
                }
                else
                {
                    return double.NaN;
                }

                // Lap time in seconds, chosen by _FindCarLaptimeToUse from the car's recorded
                // laps, its moving average or a reference.
                double laptime = _FindCarLaptimeToUse(carId, lapNumber);  // in seconds
                // Example: 1000 profile samples, a 100 s lap, 25000 ms since the passage and a
                // timing point at index 200. Each sample is 0.1 s, so the car is 250 samples
                // further on, at index 450.
                int index = _NormalizedPositionToDisIndex(laptime, delta / 1000.0, dataTimeType.Index);
                var dataDisAtIndex = _dataManagerDis.GetDistanceAt(index);

                if (dataDisAtIndex == null)
                {
                    return double.NaN;
                }

                // Normalized distance of the second timing point after the car's last one,
                // possibly above 1.0 when it wraps past the line.
                var delta_trackLimitStart = _TimeTypeToDistance(timeType);

                DistanceData data = dataDisAtIndex.Value;
                double distanceNormalized = data.DistanceNormalized;
                // Capping keeps the estimate from running past that bound when the car's next
                // passage is late.
                if (limitPosition)
                {
                    // limit position to the min time type
                    distanceNormalized = Math.Min(distanceNormalized, delta_trackLimitStart);
                }

                return (distanceNormalized) * _trackLength;
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + " - GetCarPositionAt() error : " + ex.Message);
            }
            return double.NaN;
        }

        /// <summary>
        /// Latest live GPS fix for the car, or null if there is none or carId is negative. Latitude
        /// and longitude are copied unscaled, and height is always NaN.
        /// </summary>
        public CoordonneeGps? GetCarGpsLivePositionAt(long carId)
        {
            try
            {
                if (carId < 0)
                {
                    return null;
                }

                Gps gps = LastGpsManager.GetLastGps(carId);

                if (gps != null)
                {
                    CoordonneeGps res = new CoordonneeGps()
                    {
                        Latitude = gps.Latitude,
                        Longitude = gps.Longitude,
                        Hauteur = double.NaN
                    };
                    return res;
                }
                return null;

            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + " - GetCarGpsLivePositionAt() error : " + ex.Message);
            }
            return null;

        }


        /// <summary>
        /// Reconstructs a car's GPS position at a past race time from the GPS info stored for a
        /// lap; it returns null while that info is still being requested.
        /// </summary>
        public CoordonneeGps? GetCarGpsPositionAt(long carId, double raceTime)
        {

            try
            {

                if (carId < 0 || raceTime <= 0)
                {
                    return null;
                }

                // The first entry of the list returned for this car, session and race time is the
                // lap whose GPS info is read.
                var lapTimes = Mdl.LapTimeManager.GetAllLapTimeByCarFilteredByRaceTime(carId,
                    Mdl.SrvContextSelector.CurrentSessionId,
                    raceTime, true);
                LapTime lt = lapTimes?.FirstOrDefault();

                if (lt == null)
                {
                    return null;
                }

                GpsInfo gpsInfo = Mdl.GpsInfoManager.GetValue(lt.Id);
                int filterLapNumber = lt.LapNumber + 1;

                // Without GPS info for this lap, its id and the following lap's id (if found) are
                // requested, and null is returned until the data arrives.
                if (gpsInfo == null)
                {
                    LapTime ltLast = lapTimes.FirstOrDefault(l => l.LapNumber == filterLapNumber);

                    List<long> listIds = new List<long>() { lt.Id };

                    if (ltLast != null)
                    {
                        listIds.Add(ltLast.Id);
                    }
                    _AskMissingGpsList(carId, listIds);

                    return null;
                }

                // When raceTime is later than 5000 ms before the lap's race time, GPS info for the
                // lap numbered LapNumber + 2 is prefetched if it is not already held.
                if (raceTime > lt.RaceTime - 5000.0)
                {
                    LapTime ltLast = lapTimes.FirstOrDefault(l => l.LapNumber == filterLapNumber + 1);

                    if (ltLast != null && Mdl.GpsInfoManager.GetValue(ltLast.Id) == null)
                    {
                        List<long> listIds = new List<long>() { ltLast.Id };
                        _AskMissingGpsList(carId, listIds);
                    }
                }

                if (gpsInfo != null && !gpsInfo.Positions.IsNullOrEmpty())
                {
                    // Maps raceTime onto the GPS receive-time scale. Example: lap RaceTime 300000,
                    // raceTime 295000 gives a delay of 5000; with ReceivedTime 1000000 the target
                    // is 995000, and the last position received at or before that time is used.
                    double lapTimeDelay = lt.RaceTime - raceTime;
                    double timeDelay = (lt.ReceivedTime > 0 ? lt.ReceivedTime : lt.PassingTime) - lapTimeDelay;
                    GpsLight gps = gpsInfo.Positions.LastOrDefault(p => p.ReceiveTime <= timeDelay);

                    if (gps != null)
                    {
                        CoordonneeGps res = new CoordonneeGps()
                        {
                            Latitude = gps.Latitude / 1000000.0,
                            Longitude = gps.Longitude / 1000000.0,
                            Hauteur = double.NaN
                        };
                        return res;
                    }
                }
                return null;

            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + " - GetCarGpsPositionAt() error : " + ex.Message);
            }
            return null;

        }

        #endregion //IServiceCalculationPosition Implementation

        #region Private Methods

        /// <summary>
        /// Clears every car's last timing object, then replays all lap, inter and in/out times of
        /// the current session. Types absent from _listTimeTypes are dropped, so the table must
        /// already be built.
        /// </summary>
        private void _LoadAllLastTimes()
        {

            LastITimeObjectManager.Clear();

            // Lap Times
            var lapTimes = Mdl.LapTimeManager.GetLapTimeBySession(Mdl.SrvContextSelector.CurrentSessionId);
            if (!lapTimes.IsNullOrEmpty())
            {
                foreach (var lt in lapTimes)
                {
                    _CheckAndSetLastITimeObject(lt, lt.TimeType);
                }
            }

            // Inter Times
            var intertimes = Mdl.InterManager.GetAllInterTimeBySession(Mdl.SrvContextSelector.CurrentSessionId);
            if (!intertimes.IsNullOrEmpty())
            {
                foreach (var tt in intertimes)
                {
                    _CheckAndSetLastITimeObject(tt, tt.TimeType);
                }
            }

            // InOut Times
            var inouttimes = Mdl.InOutManager.GetAllInOutTimesBySession(Mdl.SrvContextSelector.CurrentSessionId);
            if (!inouttimes.IsNullOrEmpty())
            {
                foreach (var tt in inouttimes)
                {
                    _CheckAndSetLastITimeObject(tt, tt.TimeType);
                }
            }

        }

        /// <summary>
        /// Clears both data managers, then loads the track's KML and its distance-profile bytes
        /// through temporary files. When no track is set, both managers stay empty.
        /// </summary>
        private void _CreateKmlData()
        {
            try
            {
                _dataManagerKml.Clear();
                _dataManagerDis.Clear();

                if (_currentTrack?.KmlFile != null)
                {
                    string fileName = FullPathKml;

                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                    // Any earlier temporary file is deleted first, so only this track's bytes are
                    // loaded.
                    File.WriteAllBytes(fileName, _currentTrack.KmlFile);

                    _dataManagerKml.LoadFromFile(fileName);
                    _trackLength = _dataManagerKml.TrackLenght;
                }

                // Track Default Dis
                byte[] disFile = _currentTrack?.DisFile;
                if (_currentTrack != null && disFile == null)
                {
                    // A track without its own distance file falls back to its default profile.
                    disFile = _currentTrack.GetDefaultDisFile();
                }

                if (disFile != null)
                {
                    string fileName = FullPathDis;
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                    File.WriteAllBytes(fileName, disFile);

                    _dataManagerDis.LoadProfilVitesseFromFile(fileName);
                    // Profile distances are normalized against the track's TrackLength, while
                    // positions are scaled back using the KML length.
                    _dataManagerDis.ComputeNormalizedValues((double)_currentTrack.TrackLength);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + " - _CreateKmlData() error : " + ex.Message);
            }
        }

        /// <summary>
        /// Order matters: _CreateKmlData must load the distance profile before
        /// _CreateListSectionTimeTypePositions looks up nearest distances in it.
        /// </summary>
        private void _SetCurrentTrack(Track track)
        {
            if (track == null)
            {
                _currentTrack = Mdl.SrvTrack.GetEventTrack(Mdl.SrvContextSelector.CurrentEventId);
            }
            else
            {
                _currentTrack = track;
            }


            _CreateKmlData();
            _CreateListSectionTimeTypePositions();

        }

        /// <summary>
        /// Rebuilds the timing-point table and the sorted distance list from the current track's
        /// sections; with no track or no sections, both stay empty.
        /// </summary>
        private void _CreateListSectionTimeTypePositions()
        {
            try
            {
                _listTimeTypes.Clear();
                _listDistances.Clear();


                if (_currentTrack?.TrackSections != null)
                {
                    foreach (var ttsPair in _currentTrack.GetTrackSectionTimeTypes(TrackSectionType.Intermediary))
                    {
                        DistanceData distData = _dataManagerDis.GetNearestDistance(ttsPair.Value.TrackSectionStart);

                        _listTimeTypes[ttsPair.Key] = distData;
                        _listDistances.Add(distData.DistanceNormalized);
                    }

                    bool flagPitOut = false;
                    foreach (var ttsPair in _currentTrack.GetTrackSectionTimeTypes(TrackSectionType.OUT))
                    {
                        DistanceData distData = _dataManagerDis.GetNearestDistance(ttsPair.Value.TrackSectionStart);
                        _listTimeTypes[ttsPair.Key] = distData;
                        _listDistances.Add(distData.DistanceNormalized);
                        flagPitOut = true;
                    }

                    // With no OUT section, OUT is mapped to the first profile entry, or to a
                    // default entry if the profile is empty.
                    if (!flagPitOut)
                    {
                        var d = _dataManagerDis.GetDistanceAt(0) ?? default(DistanceData);
                        _listTimeTypes[TimeType.OUT] = d;
                        _listDistances.Add(d.DistanceNormalized);
                    }

                    // IN and cordon sections are registered so their times are accepted, but they
                    // are not added to _listDistances and so never act as position bounds.
                    foreach (var ttsPair in _currentTrack.GetTrackSectionTimeTypes(TrackSectionType.IN))
                    {
                        DistanceData distData = _dataManagerDis.GetNearestDistance(ttsPair.Value.TrackSectionStart);
                        _listTimeTypes[ttsPair.Key] = distData;
                    }
                    foreach (var ttsPair in _currentTrack.GetTrackSectionTimeTypes(TrackSectionType.CordonSection))
                    {
                        DistanceData distData = _dataManagerDis.GetNearestDistance(ttsPair.Value.TrackSectionStart);
                        _listTimeTypes[ttsPair.Key] = distData;
                    }

                }

                // Ascending order is required by the backward search in _TimeTypeToDistance.
                _listDistances.Sort();

            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + " - _CreateListSectionTimeTypePositions() error : " + ex.Message);
            }

        }

        /// <summary>
        /// Returns the normalized distance of the timing point two places after the one for
        /// timeType, adding 1.0 when it wraps. Example: with distances [0.1, 0.4, 0.7] and a point
        /// at 0.4, prevIndex is 1, nextIndex 3 wraps to 0, and the result is 1.1.
        /// </summary>
        private double _TimeTypeToDistance(TimeType timeType)
        {
            int prevIndex = -1;
            int nextIndex;
            double delta_trackLimit_DistanceNormalized = double.NaN;

            if (timeType == TimeType.Not_Defined)
            {
                return delta_trackLimit_DistanceNormalized;
            }

            // retrieve track section of last time
            _listTimeTypes.TryGetValue(timeType, out var distData);
            double distanceNormalized = distData.DistanceNormalized;

            // find the index of distance to evluate from
            prevIndex = -1;
            // Finds the last sorted distance not beyond the point; if none is, prevIndex stays -1
            // and the count starts before the first entry.
            for (int i = _listDistances.Count - 1; i >= 0; i--)
            {
                if (_listDistances[i] <= distanceNormalized)
                {
                    prevIndex = i;
                    break;
                }
            }

            // With a single timing point, the step is one instead of two.
            int index = Math.Min(2, _listDistances.Count);
            nextIndex = prevIndex + index;
            if (nextIndex < _listDistances.Count)
            {
                delta_trackLimit_DistanceNormalized = _listDistances[nextIndex];
            }
            else
            {
                nextIndex -= _listDistances.Count;
                delta_trackLimit_DistanceNormalized = 1.0 + _listDistances[nextIndex];
            }

            return delta_trackLimit_DistanceNormalized;
        }

        /// <summary>
        /// Stores a timing object as the car's last one only if its type has a known position,
        /// together with the current race-time filter.
        /// </summary>
        private void _CheckAndSetLastITimeObject(ITimeObject lt, TimeType timeType)
        {
            if (lt == null)
            {
                return;
            }

            if (_listTimeTypes.ContainsKey(timeType))
            {
                LastITimeObjectManager.SetLastITimeObject(lt, Mdl.SrvRaceTime.CurrentRaceTimeFilter);
            }
        }

        /// <summary>
        /// Chooses the lap time in seconds. It tries the recorded lap time of lapNumber, then
        /// lapNumber - 1. That value is kept only if it exceeds the track lap time plus the gap
        /// between the moving average and itself. Otherwise the moving average is used, and failing
        /// that the race parameters' reference.
        /// </summary>
        private double _FindCarLaptimeToUse(long carId, int lapNumber)
        {
            if (carId < 0)
            {
                return double.NaN;
            }

            double laptimeRef = 0;

            // retrieve laptime for a defined lapNumber
            if (lapNumber > 0)
            {

                LapTime lapTime = Mdl.SrvTimes.GetLapTimeByCarSessionAndLapNumber(carId, Mdl.SrvContextSelector.CurrentSessionId, lapNumber);

                if (lapTime == null || lapTime.Laptime <= 0)
                {
                    lapTime = Mdl.SrvTimes.GetLapTimeByCarSessionAndLapNumber(carId, Mdl.SrvContextSelector.CurrentSessionId, lapNumber - 1);
                }
                if (lapTime != null && lapTime.Laptime > 0)
                {
                    laptimeRef = lapTime.Laptime / 1000.0;  // to convert in seconds
                }
            }

            double laptimeAll;

            // retrieve best laptime from calculation
            double? laptimeCalc = Mdl.SrvCalcul.CalculResultByCarManager.GetCalculationResult(carId)?.LaptimeResult?.MovingAverageLaptime;

            if (laptimeRef > 0)
            {
                laptimeAll = _currentTrack.TrackLaptime;
                if (laptimeCalc != null && laptimeCalc.Value > 0 && laptimeAll > 0)
                {
                    // Example: recorded 95 s, moving average 92000 ms (92 s) gives coef -3; with a
                    // track lap time of 90, the threshold is 87, so 95 is returned.
                    var coef = laptimeCalc.Value / 1000.0 - laptimeRef;
                    if (laptimeRef > laptimeAll + coef)
                    {
                        return laptimeRef;
                    }
                }
            }

            if (laptimeCalc != null && laptimeCalc.Value > 0)
            {
                return laptimeCalc.Value / 1000.0;  // to convert in seconds;
            }

            // Last fallback, used when there is no usable recorded lap and no positive moving
            // average.
            return Mdl.SrvRaceParameters.CarLaptimeRef(carId);
        }

        /// <summary>
        /// Converts elapsed seconds into a profile index. Each of the dataCount samples covers
        /// laptimeRef / dataCount seconds, the offset is added to the starting index, and the
        /// result wraps modulo dataCount. It returns -1 for an empty profile or a zero lap time.
        /// </summary>
        private int _NormalizedPositionToDisIndex(double laptimeRef, double delta, int index)
        {
            int dataCount = _dataManagerDis.Count;
            if (dataCount == 0 || laptimeRef == 0)
            {
                return -1;
            }

            double referenceNormalizedDeltaReferentiel = laptimeRef / dataCount;
            double normalizationOffsetReferentiel = delta / referenceNormalizedDeltaReferentiel;

            double normalizedOffset = (index + normalizationOffsetReferentiel) / dataCount;

            double normalizeValue;

            if (normalizedOffset > 0)
            {

                // Only the fractional part of the turn is kept, so positions past a full lap wrap
                // back to the start.
                normalizeValue = (normalizedOffset - Math.Floor(normalizedOffset)) * dataCount;
            }
            else
            {
                normalizeValue = (normalizedOffset - Math.Floor(normalizedOffset)) * dataCount + 1;

            }
            return (int)Math.Truncate(normalizeValue);
        }

        
        /// <summary>
        /// Sends a GPS info request unless every id was already in the car's last request. Only the
        /// latest list per car is remembered, so alternating requests are sent again.
        /// </summary>
        private void _AskMissingGpsList(long carId, List<long> currentLaptimeIds)
        {
            if (_posCarsGpsRequestData.TryGetValue(carId, out var laptimeIds))
            {
                if (currentLaptimeIds.All(t => laptimeIds.Contains(t)))
                {
                    return;
                }
            }

            _posCarsGpsRequestData[carId] = currentLaptimeIds;
            Mdl.SrvGps.AskAllGpsInfos(currentLaptimeIds, false);
        }

        #endregion Private Methods

    }
}
