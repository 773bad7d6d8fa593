/*
 * Turns a timing provider's JSON messages (session, classes, classification, intermediate times
 * and speeds, competitors, sector updates) into car, lap, sector, speed, pit and race-item
 * records, and pushes them into the shared FIFO stream. Each Handle method deserializes one
 * message and passes every item to a Convert method. That method looks up the mapped car by
 * provider competitor ID, derives passing and race times from the session's actual start, and
 * emits a record only when both times are positive. Items whose car, sector or start is not yet
 * known are parked in the temporary FIFO; MapsChanged and ConvertToSector replay the car and
 * sector cases. Per-car state links lap, pit-in and pit-out records, and a shared high-water mark
 * of passing and race time stamps race messages and state items. Until a session message with a
 * start has been handled, ComputePassingTime returns -1, so time-based records are parked rather
 * than emitted.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Atom.Core;

using Microsoft.AspNet.SignalR.Client;

using Newtonsoft.Json;

using NLog;

using LorroRix.DataStream.Impl.TslTiming.DataModel;
using LorroRix.IService;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;

using Session = LorroRix.DataStream.Impl.TslTiming.DataModel.Session;
using Driver = LorroRix.ObjectData.Driver;

namespace LorroRix.DataStream.Impl.TslTiming
{
    /// <summary>
    /// Keeps all per-session state in plain fields and a Dictionary with no locking, so calls that
    /// change it must not overlap.
    /// </summary>
    public class TslTimingBase : IAutoSessionSupported
    {
        /// <summary>
        /// Chooses the pit position given to newly created cars: IN_FL_PIT_OUT when true, None
        /// otherwise. That position later shifts the lap numbers of pit-in, pit-out and special-lap
        /// records.
        /// </summary>
        protected readonly bool _isWrxStream;
        protected readonly ILorroRixModel _mdl;


        protected ILogger _internalLogger;
        /// <summary>
        /// Output stream. Its MapCars (keyed by the provider competitor ID as text) and MapDrivers
        /// (keyed "startnumber_name") decide whether a car or driver is already known; every
        /// conversion depends on those lookups.
        /// </summary>
        protected FifoDataStream _fifos;
        /// <summary>
        /// Holding area for items that wait for a car mapping, a sector mapping or a usable actual
        /// start.
        /// </summary>
        protected TslTimingTemporyFifo _tempFifo;
        /// <summary>
        /// Latest provider session. Its ActualStart and UTCOffset are raw provider values at 1000
        /// units per millisecond and feed every time computation; while it or its start is null,
        /// the time helpers return -1.
        /// </summary>
        protected Session _tslSession;
        /// <summary>
        /// Resolves provider sector and speed ids to time and speed types, and session states to
        /// race item types.
        /// </summary>
        protected TslTimingMappingTables _mappingTables;
        /// <summary>
        /// High-water passing time in milliseconds, paired with _lastRaceTime. Both move only when
        /// a new record exceeds both, so the pair always comes from one record.
        /// </summary>
        protected long _lastPassingTime;
        /// <summary>
        /// Racetime in millisecond
        /// </summary>
        protected double _lastRaceTime;
        protected volatile bool _stopping;

        /// <summary>
        /// Wall-clock Unix milliseconds captured once, when an actual start first becomes known.
        /// Now minus this value is the elapsed race time used for pit entries and session state
        /// items.
        /// </summary>
        protected long? _timeOffset;
        private ObjectData.Session _lorroRixSession;
        private ObjectData.Event _lorroRixEvent;
        /// <summary>
        /// Keyed by internal car id (not the provider id). Holds the last lap number, pit-entry
        /// data and counters that stop CarOnTrack, SpecialLap and pit-in records from being emitted
        /// twice, and that number pit-out laps.
        /// </summary>
        private Dictionary<long, LastInfoByCar> _lastInfosByCar;
        /// <summary>
        /// Set by the constructor, and also switched on by ConvertToRaceItem when a green flag
        /// arrives without an actual start.
        /// </summary>
        private bool _convertPassingTimeToTimeOfTheDay;
        /// <summary>
        /// Shift in provider units added to every passing time while conversion is on. Zero means
        /// not yet computed, so the first converted passing computes it.
        /// </summary>
        private long _passingTimeToTimeOfTheDayOffset;
        private Guid _instanceId;


        public TslTimingBase(ObjectData.Event ev, ObjectData.Session session, RaceItem raceStart, bool isWrxStream, bool convertPassingTimeToTimeOfTheDay, Guid instanceId, ILorroRixModel mdl)
        {
            _mdl = mdl;
            _isWrxStream = isWrxStream;
            _lorroRixEvent = ev;
            _lorroRixSession = session;
            LorroRixRaceStart = raceStart;

            _internalLogger = LogManager.GetLogger("DataStreamImpl");
            _lastInfosByCar = new Dictionary<long, LastInfoByCar>();
            _convertPassingTimeToTimeOfTheDay = convertPassingTimeToTimeOfTheDay;

            _instanceId = instanceId;
        }

        public ObjectData.Session LorroRixSession => _lorroRixSession;
        public ObjectData.Event LorroRixEvent => _lorroRixEvent;
        public RaceItem LorroRixRaceStart { get; set; }
        public bool ConvertPassingTimeToTimeOfTheDay => _convertPassingTimeToTimeOfTheDay;
        /// <summary>
        /// Always false for this stream, whatever IsSessionAutoEnabled or SessionAutoFilter hold.
        /// </summary>
        public bool IsSessionAutoSupported => false;
        public bool IsSessionAutoEnabled { get; set; }
        public string SessionAutoFilter { get; set; }
        public Guid InstanceId => _instanceId;

        /// <summary>
        /// Turns a race time in ms into a passing time in ms by adding the start, converted to ms.
        /// Example: ActualStart 1,000,000,000 with no UTC offset and racetime 5,000 gives 1,000,000
        /// + 5,000 = 1,005,000. The -1 returned without a session or start fails every caller's
        /// positive check, which parks the record.
        /// </summary>
        protected long ComputePassingTime(double racetime)
        {
            if (_tslSession == null || _tslSession.ActualStart == null)
            {
                return -1;
            }
            return ConvertUnixTimestampToMillisecond(_tslSession.ActualStart.Value) + (long)racetime;
        }

        /// <summary>
        /// Accepts two input scales. By default passingtime is a raw provider value like
        /// ActualStart, and the difference is divided by 1000. With argNotUnix it is already in ms
        /// and is compared with the start converted to ms. Example: start 1,000,000,000 and passing
        /// 1,030,000,000 give 30,000; in ms form, a passing of 1,030,000 also gives 30,000. The
        /// default path applies no UTCOffset: it takes the difference of two raw values.
        /// </summary>
        protected double ComputeRaceTime(long passingtime, bool argNotUnix = false)
        {

            if (_tslSession == null || _tslSession.ActualStart == null)
            {
                return -1;
            }
            if (!argNotUnix)
            {
                return TimeSpan.FromMilliseconds((passingtime - _tslSession.ActualStart.Value) / 1000.0).TotalMilliseconds;
            }
            else
            {
                return TimeSpan.FromMilliseconds(passingtime - ConvertUnixTimestampToMillisecond(_tslSession.ActualStart.Value)).TotalMilliseconds;
            }
        }

        /// <summary>
        /// Removes the session UTC offset (0 when there is no session or offset), then divides by
        /// 1000 with long division, dropping any sub-millisecond remainder. Example: 5,000,200 with
        /// offset 200 gives 5,000.
        /// </summary>
        protected long ConvertUnixTimestampToMillisecond(long value)
        {
            long utcOffsetValue = 0;
            if (_tslSession?.UTCOffset != null)
            {
                utcOffsetValue = _tslSession.UTCOffset.Value;
            }
            return (value - utcOffsetValue) / 1000;
        }

        /// <summary>
        /// When conversion is on, the first call fixes an offset so that this passing lands on the
        /// current wall clock, and later passings keep their spacing. Example: now 10,000 ms and
        /// first passing 4,000,000 (4,000 ms) give an offset of 6,000 × 1000 = 6,000,000, so the
        /// result is 10,000,000. A computed offset of exactly zero is computed again on the next
        /// call.
        /// </summary>
        protected long ConvertPassing(long passingTime)
        {
            if (_convertPassingTimeToTimeOfTheDay)
            {
                if (_passingTimeToTimeOfTheDayOffset == 0)
                {
                    long currentMillisecondTimestamp = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(DateTime.UtcNow);
                    _passingTimeToTimeOfTheDayOffset = (currentMillisecondTimestamp - ConvertUnixTimestampToMillisecond(passingTime)) * 1000;
                }

                return passingTime + _passingTimeToTimeOfTheDayOffset;
            }

            return passingTime;
        }

        /// <summary>
        /// Called when cars gain a mapping. For each added provider car id, it replays that car's
        /// parked items through the normal converters with addFifoMissingCar false, so an item is
        /// not parked for a missing car a second time. Items that still lack a valid start can
        /// still go to the missing-start store.
        /// </summary>
        protected void MapsChanged(object sender, MapAddedEventArgs e)
        {
            if (!e.AddedCars.IsNullOrEmpty())
            {
                foreach (string carId in e.AddedCars)
                {
                    IEnumerable<IntermediatesTimes> its = _tempFifo?.GetIntermediatesTimes(carId);
                    if (!its.IsNullOrEmpty())
                    {
                        foreach (IntermediatesTimes item in its)
                        {
                            ConvertToIntermediateTime(item, false);
                        }
                    }

                    IEnumerable<IntermediatesSpeed> ises = _tempFifo?.GetIntermediatesSpeeds(carId);
                    if (!ises.IsNullOrEmpty())
                    {
                        foreach (IntermediatesSpeed item in ises)
                        {
                            ConvertToSpeedAc(item, false);
                        }
                    }

                    // Replays classifications in the same order as HandleClassification. The lap
                    // time runs first, so the car's last lap number is stored before the pit
                    // records read it.
                    IEnumerable<Classification> classfis = _tempFifo?.GetClassifications(carId);
                    if (!classfis.IsNullOrEmpty())
                    {
                        foreach (Classification item in classfis)
                        {
                            ConvertToLapTime(item, false);
                            ConvertToCarOnTrack(item);
                            ConvertToSpecialLap(item);
                            if (item.InPits)
                            {
                                ConvertToPitIN(item);
                            }
                        }
                    }

                    _tempFifo?.GetCompetitorPitOuts(carId);
                }
            }
        }

        /// <summary>
        /// Builds a pit-out record, plus its matching pit-in record when the provider supplies a
        /// passing time. A mapped car must already have a last lap number above zero, recorded by
        /// ConvertToLapTime, ConvertToCarOnTrack or ConvertToSpecialLap. Otherwise the result is
        /// null and nothing is parked; only an unmapped car is parked, through
        /// AddcompetitorPitOutFifo.
        /// </summary>
        protected InOutTime ConvertToInOutTime(CompetitorPitOut compPitInOut, bool addFifoMissingCar = true, bool addFifoMissingStart = true)
        {
            if (compPitInOut == null)
            {
                return null;
            }

            if (_fifos.MapCars.TryGetValue(compPitInOut.CompetitorID.ToString(), out Car lorroRixCar))
            {
                long raceCrtlCarID = lorroRixCar.Id;
                if (!_lastInfosByCar.TryGetValue(raceCrtlCarID, out LastInfoByCar lastInfoByCar) || lastInfoByCar.LastLapNumber <= 0)
                {
                    return null;
                }
                int inPitsLapNum = lastInfoByCar.LastLapNumber;
                int outPitsLapNum = inPitsLapNum + 1;
                // Without a provider passing time, the exit is estimated from the stored pit
                // entry, so both entry values must be present.
                if (compPitInOut.PassingTime == null)
                {
                    if (lastInfoByCar.InPitsPassingTime == null || lastInfoByCar.InPitsTimeStamp == null)
                    {
                        return null;
                    }
                }
                // The pit duration needs either the provider's value or the stored entry stamp.
                if (compPitInOut.PitStopTime == null && lastInfoByCar.InPitsTimeStamp == null)
                {
                    return null;
                }

                CarPitStopPosition pitPosition = lorroRixCar.PitPosition;
                // For None and IN_PIT_FL_OUT the car leaves on the lap after the one it entered; for
                // IN_FL_PIT_OUT, the entry and exit share a lap number.
                if (pitPosition == CarPitStopPosition.None || pitPosition == CarPitStopPosition.IN_PIT_FL_OUT)
                {
                    // InPitsLapNum is above zero only after ConvertToPitIN stored an entry; a pit
                    // out resets it to -1. Example: last lap 12 and stored entry lap 10 give in 10
                    // and out 11 for None or IN_PIT_FL_OUT, and in 10 and out 10 for
                    // IN_FL_PIT_OUT. Any other position keeps in 12 and out 13.
                    if (lastInfoByCar.InPitsLapNum > 0)
                    {
                        inPitsLapNum = lastInfoByCar.InPitsLapNum;
                        outPitsLapNum = inPitsLapNum + 1;
                    }
                }
                else if (pitPosition == CarPitStopPosition.IN_FL_PIT_OUT)
                {
                    if (lastInfoByCar.InPitsLapNum > 0)
                    {
                        inPitsLapNum = lastInfoByCar.InPitsLapNum;
                        outPitsLapNum = inPitsLapNum;
                    }
                }

                bool isCalculateInPitsTime = false;
                long passingTime = 0;
                double racetime = 0;
                // Ticks are 100 ns units from the same UtcNow clock that ConvertToPitIN used for
                // InPitsTimeStamp, so the difference is real elapsed time.
                long currentTimestamp = DateTime.UtcNow.Ticks;
                if (compPitInOut.PassingTime == null)
                {
                    // Example: a stored entry passing of 1,000,000 ms and 25 s elapsed give
                    // 1,025,000 ms. Because that value is already in ms, the race time uses the ms
                    // path of ComputeRaceTime.
                    TimeSpan calculateInPassingTime = TimeSpan.FromTicks(currentTimestamp - lastInfoByCar.InPitsTimeStamp.Value);
                    passingTime = lastInfoByCar.InPitsPassingTime.Value + (long)calculateInPassingTime.TotalMilliseconds;
                    racetime = ComputeRaceTime(passingTime, true);
                }
                else
                {
                    // The order matters. The race time is taken from the shifted raw value, since
                    // the default ComputeRaceTime path expects provider units, and only then is
                    // the passing time reduced to ms.
                    passingTime = ConvertPassing(compPitInOut.PassingTime.Value);
                    racetime = ComputeRaceTime(passingTime, false);
                    passingTime = ConvertUnixTimestampToMillisecond(passingTime);
                    isCalculateInPitsTime = true;
                }

                double inPitsTime = 0.0;
                if (compPitInOut.PitStopTime == null)
                {
                    // Without a provider pit-stop duration, the duration is the wall-clock time
                    // since the pit entry; this reads InPitsTimeStamp, which the checks above
                    // confirm is set.
                    inPitsTime = TimeSpan.FromTicks(currentTimestamp - lastInfoByCar.InPitsTimeStamp.Value).TotalMilliseconds;
                }else
                {
                    // The provider duration is divided by 1000 to get milliseconds, the same
                    // scaling used for its timestamps.
                    inPitsTime = compPitInOut.PitStopTime.Value / 1000;
                }

                // Clears the pit state so the next ConvertToPitIN can record a fresh entry. This
                // runs before the validity check below, so it also happens when the record is
                // parked.
                lastInfoByCar.IsInPits = false;
                lastInfoByCar.InPitsLapNum = -1;
                lastInfoByCar.InPitsTimeStamp = null;
                lastInfoByCar.InPitsPassingTime = null;

                InOutTime io = new InOutTime()
                {
                    CarId = raceCrtlCarID,
                    RaceTime = racetime,
                    PassingTime = passingTime,
                    InOut_Time = inPitsTime,
                    TimeType = TimeType.OUT,
                    LapNumber = outPitsLapNum,
                    SessionId = LorroRixSession.Id,
                };

                // The IN record is rebuilt only from a provider passing time. Example: out at race
                // time 600,000 ms after a 30,000 ms stop gives IN at 570,000 ms, and its passing
                // time moves back by the same amount.
                if (io.RaceTime > 0 && io.PassingTime > 0)
                {
                    InOutTime ioPitIN = null;
                    if (isCalculateInPitsTime)
                    {
                        ioPitIN = new InOutTime()
                        {
                            CarId = raceCrtlCarID,
                            RaceTime = io.RaceTime - io.InOut_Time,
                            PassingTime = io.PassingTime - (long)io.InOut_Time,
                            TimeType = TimeType.IN,
                            LapNumber = inPitsLapNum,
                            SessionId = LorroRixSession.Id,
                        };
                    }
                    // IN is added before OUT, so the batch reaches the FIFO in time order.
                    List<InOutTime> iots = new List<InOutTime>();
                    if (ioPitIN != null)
                    {
                        iots.Add(ioPitIN);
                    }

                    iots.Add(io);
                    _fifos.AddInOutTime(iots);
                    if (io.PassingTime > _lastPassingTime && io.RaceTime > _lastRaceTime)
                    {
                        _lastPassingTime = io.PassingTime;
                        _lastRaceTime = io.RaceTime;
                    }

                    return io;
                }
                else
                {
                    // A non-positive time means the start is not yet usable; the record is kept
                    // for later only when the caller allows it.
                    if(addFifoMissingStart)
                    {
                        _tempFifo.AddMissingActualStartObject(io);
                    }
                    return null;
                }
            }
            else
            {
                if (addFifoMissingCar)
                {
                    _tempFifo.AddcompetitorPitOutFifo(compPitInOut);
                }
                return null;
            }

        }

        /// <summary>
        /// Speeds of zero or below are ignored. A speed id missing from the mapping is dropped, not
        /// parked, unlike intermediate times. The race time comes from the shifted raw passing time
        /// and the stored passing time is converted to ms, the same sequence ConvertToInOutTime
        /// uses.
        /// </summary>
        protected SpeedAc ConvertToSpeedAc(IntermediatesSpeed intermediatesSpeed, bool addFifoMissingCar = true, bool addFifoMissingStart = true)
        {
            if (intermediatesSpeed == null || intermediatesSpeed.Speed <= 0)
            {
                return null;
            }
            if (_fifos.MapCars.TryGetValue(intermediatesSpeed.CompetitorID.ToString(), out Car lorroRixCar))
            {
                long raceCrtlCarID = lorroRixCar.Id;
                if (_mappingTables.MapSpeed.TryGetValue(intermediatesSpeed.Id, out SpeedType speedType))
                {
                    long passingTime = ConvertPassing(intermediatesSpeed.PassingTime);
                    SpeedAc sa = new SpeedAc()
                    {
                        CarId = raceCrtlCarID,
                        LapNumber = intermediatesSpeed.Lap,
                        PassingTime = ConvertUnixTimestampToMillisecond(passingTime),
                        RaceTime = ComputeRaceTime(passingTime, false),
                        SpeedAcInfo = intermediatesSpeed.Speed,
                        SpeedAcType = speedType,
                        SessionId = LorroRixSession.Id,
                    };
                    if (sa.RaceTime > 0 && sa.PassingTime > 0)
                    {
                        _fifos.AddSpeedAc(new List<SpeedAc>() { sa });
                        if (sa.PassingTime > _lastPassingTime && sa.RaceTime > _lastRaceTime)
                        {
                            _lastPassingTime = sa.PassingTime;
                            _lastRaceTime = sa.RaceTime;
                        }

                        return sa;
                    }
                    else
                    {
                        if(addFifoMissingStart)
                        {
                            _tempFifo.AddMissingActualStartObject(sa);
                        }
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                if (addFifoMissingCar)
                {
                    _tempFifo.AddIntermediatesSpeedFifo(intermediatesSpeed);
                }
                return null;
            }
        }

        /// <summary>
        /// Turns a sector time into an InterTime. Non-positive times are ignored. An unknown sector
        /// id is parked with AddMissingSector whatever the flags are, and ConvertToSector replays
        /// it once that sector's mapping is added.
        /// </summary>
        protected InterTime ConvertToIntermediateTime(IntermediatesTimes intermediates, bool addFifoMissingCar = true, bool addFifoMissingStart = true)
        {
            if (intermediates == null || intermediates.Time <= 0)
            {
                return null;
            }
            if (_fifos.MapCars.TryGetValue(intermediates.CompetitorID.ToString(), out Car lorroRixCar))
            {
                long raceCrtlCarID = lorroRixCar.Id;
                if (_mappingTables.MapTime.TryGetValue(intermediates.Id, out TimeType timeType))
                {
                    long passingTime = ConvertPassing(intermediates.PassingTime);
                    InterTime itime = new InterTime()
                    {
                        CarId = raceCrtlCarID,
                        LapNumber = intermediates.Lap,
                        PassingTime = ConvertUnixTimestampToMillisecond(passingTime),
                        RaceTime = ComputeRaceTime(passingTime),
                        IntermediaryTime = TimeSpan.FromMilliseconds(intermediates.Time / 1000).TotalMilliseconds,
                        SessionId = LorroRixSession.Id,
                        TimeType = timeType,
                    };
                    if (itime.RaceTime > 0 && itime.PassingTime > 0)
                    {
                        _fifos.AddInterTime(new InterTime[] { itime });
                        if (itime.PassingTime > _lastPassingTime && itime.RaceTime > _lastRaceTime)
                        {
                            _lastPassingTime = itime.PassingTime;
                            _lastRaceTime = itime.RaceTime;
                        }

                        return itime;
                    }
                    else
                    {
                        if (addFifoMissingStart)
                        {
                            _tempFifo.AddMissingActualStartObject(itime);
                        }
                        return null;
                    }
                }
                else
                {
                    _tempFifo.AddMissingSector(intermediates);
                    return null;
                }
            }
            else
            {
                if (addFifoMissingCar)
                {
                    _tempFifo.AddIntermediatesTimesFifo(intermediates);
                }
                return null;
            }
        }

        /// <summary>
        /// The first tuple item is false only for a null classification or a non-positive ID. The
        /// second is non-null when a car must be added or updated: a new car for an unknown
        /// provider id, or a copy of a known car that gains an unmapped driver. (true, null) means
        /// the car and driver are both known.
        /// </summary>
        protected (bool, Car) ConvertToCar(Classification classification)
        {
            if (classification == null)
            {
                return (false, null);
            }

            if (classification.ID <= 0)
            {
                return (false, null);
            }

            if (!_fifos.MapCars.TryGetValue(classification.ID.ToString(), out Car lorroRixCar))
            {
                return (true, new Car()
                {
                    CarNumber = classification.StartNumber,
                    Category = classification.PrimaryClass + (!string.IsNullOrWhiteSpace(classification.SubClass) ? "_" + classification.SubClass : string.Empty),
                    EventId = LorroRixEvent.Id,
                    ProviderId = classification.ID.ToString(),
                    TeamName = classification.Vehicle,
                    PitPosition = _isWrxStream ? CarPitStopPosition.IN_FL_PIT_OUT : CarPitStopPosition.None,
                    Drivers = string.IsNullOrEmpty(classification.Name) ? null : new List<Driver>()
                    {
                        new Driver()
                        {
                            Name = classification.Name,
                            ProviderId = classification.StartNumber + "_" + classification.Name,
                            IsUsed = true,
                        }
                    }
                });
            }
            else
            {
                {
                    // A known car whose driver key is not mapped gets a copy with the driver added
                    // once, checked by ProviderId. Its driver list is rebuilt as a new list, so
                    // the list held by the mapped car is left as it is.
                    if (!_fifos.MapDrivers.TryGetValue(classification.StartNumber + "_" + classification.Name, out long driverId))
                    {
                        Car cloneCar = lorroRixCar.Clone() as Car;
                        List<Driver> drivers = new List<Driver>(cloneCar.Drivers);
                        string providerById = classification.StartNumber + "_" + classification.Name;
                        if (!drivers.Any(x => x.ProviderId == providerById))
                        {
                            drivers.Add(new Driver()
                            {
                                CarId = lorroRixCar.Id,
                                IsUsed = true,
                                Name = classification.Name,
                                ProviderId = providerById,
                            });
                        }
                        cloneCar.Drivers = drivers;
                        return (true, cloneCar);
                    }

                    return (true, null);
                }
            }
        }

        /// <summary>
        /// Builds a new car only for an unknown provider id and returns (true, null) for a known
        /// one, so competitor data never updates an existing car or its drivers.
        /// </summary>
        protected (bool, Car) ConvertToCar(Competitor competitor)
        {
            if (competitor == null)
            {
                return (false, null);
            }
            if (!_fifos.MapCars.TryGetValue(competitor.ID.ToString(), out Car lorroRixCar))
            {
                Car c = new Car()
                {
                    CarNumber = competitor.StartNumber,
                    Category = competitor.PrimaryClass + (!string.IsNullOrWhiteSpace(competitor.SubClass) ? "_" + competitor.SubClass : string.Empty),
                    EventId = LorroRixEvent.Id,
                    ProviderId = competitor.ID.ToString(),
                    TeamName = competitor.TeamName,
                    PitPosition = _isWrxStream ? CarPitStopPosition.IN_FL_PIT_OUT : CarPitStopPosition.None,
                };
                if (!competitor.Drivers.IsNullOrEmpty())
                {
                    List<Driver> ds = new List<Driver>();
                    foreach (DataModel.Driver item in competitor.Drivers)
                    {
                        // DisplayName wins. Otherwise the name parts are joined with single
                        // spaces, and missing parts become empty strings: first "A", no middle and
                        // last "B" give "A  B", with two spaces.
                        string driverName = !string.IsNullOrEmpty(item.DisplayName) ? item.DisplayName : (item.FirstName ?? string.Empty) + " " + (item.MiddleName ?? string.Empty) + " " + (item.LastName ?? string.Empty);
                        Driver d = new Driver();
                        d.Name = driverName;
                        d.ProviderId = c.CarNumber + "_" + driverName;
                        d.Order = item.DriverNo;
                        d.Category = item.Grade;
                        ds.Add(d);
                    }
                    c.Drivers = ds;
                }
                else
                {
                    c.Drivers = null;
                }

                return (true, c);
            }
            else
            {
                return (true, null);
            }
        }

        /// <summary>
        /// Emits a finish-line lap from the classification's last lap text and race time. It also
        /// records the car's last lap number, which pit-out numbering depends on. Unmapped cars and
        /// unparsable times are logged and dropped, not parked.
        /// </summary>
        protected LapTime ConvertToLapTime(Classification classification, bool addFifoMissingCar = true, bool addFifoMissingStart = true)
        {
            if (classification == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(classification.LastLapTime) || classification.Laps <= 0)
            {
                return null;
            }

            if (classification.ID <= 0)
            {
                return null;
            }

            if (_fifos.MapCars.TryGetValue(classification.ID.ToString(), out Car lorroRixCar))
            {
                long raceCrtlCarID = lorroRixCar.Id;
                long driverId = -1;
                if (!string.IsNullOrEmpty(classification.Name))
                {
                    _fifos.MapDrivers.TryGetValue(classification.StartNumber + "_" + classification.Name, out driverId);
                }

                // Pads the text to mm:ss.fff: "1:23.456" (8 characters) becomes "01:23.456", and
                // "23.456" (6 characters) becomes "00:23.456". The classification itself is
                // changed, so a replay sees the padded text and skips both branches.
                if (classification.LastLapTime.Length == 8)
                {
                    classification.LastLapTime = "0" + classification.LastLapTime;
                }
                else if (classification.LastLapTime.Length == 6)
                {
                    classification.LastLapTime = "00:" + classification.LastLapTime;
                }
                // The format has no hours field, so a lap of an hour or more, or any other layout,
                // fails here and takes the warning branch.
                if (classification.Laps > 0 && TimeSpan.TryParseExact(classification.LastLapTime, @"mm\:ss\.fff", CultureInfo.InvariantCulture, out TimeSpan tsp))
                {
                    // The provider race time is divided by 1000.0 to get ms, and the passing time
                    // is derived from it, so both depend on the session start.
                    double racetime = classification.RaceTime / 1000.0;
                    LapTime lap = new LapTime()
                    {
                        CarId = raceCrtlCarID,
                        DriverId = driverId > 0 ? driverId : null,
                        IsUsed = true,
                        LapNumber = classification.Laps,
                        Laptime = tsp.TotalMilliseconds,
                        LapType = LapType.Normal,
                        RaceTime = racetime,
                        PassingTime = ComputePassingTime(racetime),
                        TimeType = TimeType.FL,
                        SessionId = LorroRixSession.Id,
                    };
                    if (lap.RaceTime > 0 && lap.PassingTime > 0)
                    {
                        // The last lap number is stored before the record is queued, for
                        // ConvertToInOutTime. It is stored only when the lap is valid.
                        _lastInfosByCar.TryGetValue(raceCrtlCarID, out LastInfoByCar linfo);
                        if (linfo == null)
                        {
                            linfo = new LastInfoByCar()
                            {
                                CarId = classification.ID.ToString(),
                                LastLapNumber = classification.Laps,
                            };
                        }
                        else
                        {
                            linfo.LastLapNumber = classification.Laps;
                        }
                        _lastInfosByCar[raceCrtlCarID] = linfo;

                        _fifos.AddLapTime(new LapTime[] { lap });
                        if (lap.PassingTime > _lastPassingTime && lap.RaceTime > _lastRaceTime)
                        {
                            _lastPassingTime = lap.PassingTime;
                            _lastRaceTime = lap.RaceTime;
                        }

                        return lap;
                    }
                    else
                    {
                        if(addFifoMissingStart)
                        {
                            _tempFifo.AddMissingActualStartObject(lap);
                        }
                        return null;
                    }
                }
                else
                {
                    _internalLogger.Warn($"Unable to convert laptime {classification.LastLapTime} for competitor {classification.ID} on lapnumber {classification.Laps}");
                    return null;
                }
            }
            else
            {
                _internalLogger.Warn($"Unable to convert laptime for competitor {classification.ID} on lapnumber {classification.Laps}. The car doesn't exists in bdd.");
                return null;
            }
        }

        /// <summary>
        /// A car that is new, or that needs a new driver, is queued and its classification parked.
        /// MapsChanged replays it once the mapping exists. Otherwise the lap, CarOnTrack and
        /// special-lap records, plus pit-in when in pits, are produced straight away. A null or
        /// invalid classification does neither.
        /// </summary>
        protected void HandleClassification(Classification item)
        {
            (bool sucess, Car car) = ConvertToCar(item);
            if (car != null)
            {
                _fifos.AddCar(new List<Car>() { car });
                _tempFifo.AddClassificationFifo(item);
            }
            else
            {
                if (sucess)
                {
                    ConvertToLapTime(item);
                    ConvertToCarOnTrack(item);
                    ConvertToSpecialLap(item);
                    if (item.InPits)
                    {
                        ConvertToPitIN(item);
                    }
                }
            }
        }

        /// <summary>
        /// Emits at most one CarOnTrack per car, guarded by IsCarOnTrack. It does so only while the
        /// car reports no sector, is not in the pits and has status "running", compared
        /// case-insensitively.
        /// </summary>
        protected InOutTime ConvertToCarOnTrack(Classification classification, bool addFifoMissingStart = true)
        {
            if (classification == null)
            {
                return null;
            }

            if (classification.ID <= 0)
            {
                return null;
            }

            if (_fifos.MapCars.TryGetValue(classification.ID.ToString(), out Car lorroRixCar))
            {
                long raceCrtlCarID = lorroRixCar.Id;
                _ = _lastInfosByCar.TryGetValue(raceCrtlCarID, out LastInfoByCar linfo);
                if (linfo == null || !linfo.IsCarOnTrack)
                {
                    if (classification.LastSectorID == 0 && !classification.InPits && "running".Equals(classification.Status, StringComparison.InvariantCultureIgnoreCase))
                    {
                        double racetime = classification.RaceTime / 1000.0;
                        // Lap 0 is reported as lap 1, so the record never carries lap 0.
                        int calculateLap = classification.Laps == 0 ? 1 : classification.Laps;
                        InOutTime carOnTrack = new InOutTime()
                        {
                            CarId = raceCrtlCarID,
                            SessionId = LorroRixSession.Id,
                            LapNumber = calculateLap,
                            RaceTime = racetime,
                            PassingTime = ComputePassingTime(racetime),
                            TimeType = TimeType.CarOnTrack,
                        };

                        if (carOnTrack.RaceTime > 0 && carOnTrack.PassingTime > 0)
                        {
                            _fifos.AddInOutTime(new InOutTime[] { carOnTrack });

                            // A new per-car entry starts from this lap, which also lets a later
                            // pit out find a lap number above zero.
                            if (linfo == null)
                            {
                                linfo = new LastInfoByCar()
                                {
                                    CarId = classification.ID.ToString(),
                                    LastLapNumber = calculateLap,
                                };
                            }
                            linfo.IsCarOnTrack = true;

                            _lastInfosByCar[raceCrtlCarID] = linfo;

                            if (carOnTrack.PassingTime > _lastPassingTime && carOnTrack.RaceTime > _lastRaceTime)
                            {
                                _lastPassingTime = carOnTrack.PassingTime;
                                _lastRaceTime = carOnTrack.RaceTime;
                            }

                            return carOnTrack;
                        }
                        else
                        {
                            if(addFifoMissingStart)
                            {
                                _tempFifo.AddMissingActualStartObject(carOnTrack);
                            }
                            return null;
                        }
                    }
                }
                return null;
            }
            else
            {
                _internalLogger.Warn($"Unable to convert CarOnTrack for competitor {classification.ID} on lapnumber {classification.Laps}. The car doesn't exists in db.");
                return null;
            }
        }

        /// <summary>
        /// Emits a SpecialLap each time the provider's pit-stop count rises above the stored count.
        /// Example: stored 1 and reported 2 emit one record and store 2; reported 2 again emits
        /// nothing. With IN_FL_PIT_OUT, lap 15 is recorded as 16.
        /// </summary>
        protected InOutTime ConvertToSpecialLap(Classification classification, bool addFifoMissingStart = true)
        {
            if (classification == null)
            {
                return null;
            }

            if (classification.ID <= 0)
            {
                return null;
            }

            if (_fifos.MapCars.TryGetValue(classification.ID.ToString(), out Car lorroRixCar))
            {
                long raceCrtlCarID = lorroRixCar.Id;
                _ = _lastInfosByCar.TryGetValue(raceCrtlCarID, out LastInfoByCar linfo);
                if (classification.PitStops > 0)
                {
                    if (linfo == null || linfo.NbPitStop < classification.PitStops)
                    {
                        double racetime = classification.RaceTime / 1000.0;
                        int calculateLap = classification.Laps;
                        if (lorroRixCar.PitPosition == CarPitStopPosition.IN_FL_PIT_OUT)
                        {
                            calculateLap++;
                        }
                        
                        InOutTime pitStop = new InOutTime()
                        {
                            CarId = raceCrtlCarID,
                            SessionId = LorroRixSession.Id,
                            LapNumber = calculateLap,
                            RaceTime = racetime,
                            PassingTime = ComputePassingTime(racetime),
                            TimeType = TimeType.SpecialLap,
                        };

                        if (pitStop.RaceTime > 0 && pitStop.PassingTime > 0)
                        {
                            _fifos.AddInOutTime(new InOutTime[] { pitStop });

                            if (linfo == null)
                            {
                                linfo = new LastInfoByCar()
                                {
                                    CarId = classification.ID.ToString(),
                                    LastLapNumber = calculateLap,
                                };
                            }
                            // The stored count is advanced only when the record is valid, so a
                            // parked record can be produced again by the next classification.
                            linfo.NbPitStop = classification.PitStops;

                            _lastInfosByCar[raceCrtlCarID] = linfo;

                            if (pitStop.PassingTime > _lastPassingTime && pitStop.RaceTime > _lastRaceTime)
                            {
                                _lastPassingTime = pitStop.PassingTime;
                                _lastRaceTime = pitStop.RaceTime;
                            }

                            return pitStop;
                        }
                        else
                        {
                            if(addFifoMissingStart)
                            {
                                _tempFifo.AddMissingActualStartObject(pitStop);
                            }
                            return null;
                        }
                    }
                }
                return null;
            }
            else
            {
                _internalLogger.Warn($"Unable to convert PitStop for competitor {classification.ID} on lapnumber {classification.Laps}. The car doesn't exists in db.");
                return null;
            }
        }

        /// <summary>
        /// Emits a pit-in once per stop, guarded by IsInPits, which ConvertToInOutTime clears. Its
        /// times come from the wall clock rather than from provider data.
        /// </summary>
        protected InOutTime ConvertToPitIN(Classification classification, bool addFifoMissingStart = true)
        {
            if (classification == null)
            {
                return null;
            }

            if (classification.ID <= 0)
            {
                return null;
            }

            if (_fifos.MapCars.TryGetValue(classification.ID.ToString(), out Car lorroRixCar))
            {
                long raceCrtlCarID = lorroRixCar.Id;
                _ = _lastInfosByCar.TryGetValue(raceCrtlCarID, out LastInfoByCar linfo);
                bool linfoIsInPits = linfo != null && linfo.IsInPits;
                if (classification.InPits && !linfoIsInPits)
                {
                    int calculateLap = classification.Laps;
                    // Both pit-based positions put the entry on the lap after the reported one;
                    // None keeps it.
                    if (lorroRixCar.PitPosition == CarPitStopPosition.IN_FL_PIT_OUT || lorroRixCar.PitPosition == CarPitStopPosition.IN_PIT_FL_OUT)
                    {
                        calculateLap++;
                    }

                    // Without a captured offset there is no elapsed race time, so the method
                    // returns null without parking the record.
                    if(!_timeOffset.HasValue)
                    {
                        return null;
                    }
                    // Elapsed ms since _timeOffset was captured. Example: now 1,000,600,000 and
                    // offset 1,000,000,000 give a race time of 600,000.
                    long currentTime = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(DateTime.UtcNow) - _timeOffset.Value;
                    InOutTime pitIN = new InOutTime()
                    {
                        CarId = raceCrtlCarID,
                        SessionId = LorroRixSession.Id,
                        LapNumber = calculateLap,
                        RaceTime = currentTime,
                        PassingTime = ComputePassingTime(currentTime),
                        TimeType = TimeType.IN,
                    };

                    if (pitIN.RaceTime > 0 && pitIN.PassingTime > 0)
                    {
                        // The entry lap, passing time and UTC ticks are stored for the later pit
                        // out, but only on an entry that already exists for this car.
                        if (linfo != null)
                        {
                            linfo.IsInPits = true;
                            linfo.InPitsLapNum = calculateLap;
                            linfo.InPitsPassingTime = pitIN.PassingTime;
                            linfo.InPitsTimeStamp = DateTime.UtcNow.Ticks;
                        }

                        _fifos.AddInOutTime(new InOutTime[] { pitIN });

                        return pitIN;
                    }
                    else
                    {
                        if(addFifoMissingStart)
                        {
                            _tempFifo.AddMissingActualStartObject(pitIN);
                        }
                        return null;
                    }
                }
                return null;
            }
            else
            {
                _internalLogger.Warn($"Unable to convert PitStop for competitor {classification.ID} on lapnumber {classification.Laps}. The car doesn't exists in db.");
                return null;
            }
        }

        /// <summary>
        /// Stamps a control message with the high-water passing and race times. Before any record
        /// has been emitted, it uses the current Unix ms with race time 0.
        /// </summary>
        protected RaceMessage ConvertToRaceMessage(ControlBroadcast ctb)
        {
            if (ctb == null || string.IsNullOrWhiteSpace(ctb.Message))
            {
                return null;
            }

            long unixMillisecondTimestamp = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            double raceTime = 0;
            if (_lastPassingTime != 0)
            {
                unixMillisecondTimestamp = _lastPassingTime;
                raceTime = _lastRaceTime;
            }

            return new RaceMessage()
            {
                Message = ctb.Message,
                PassingTime = unixMillisecondTimestamp,
                RaceTime = raceTime,
                SessionId = LorroRixSession.Id,
            };
        }

        /// <summary>
        /// Produces items only for the session currently held. The state item is mapped from the
        /// session state, and the race start is added once, while LorroRixRaceStart is still null.
        /// </summary>
        protected IEnumerable<RaceItem> ConvertToRaceItem(Session ses)
        {
            List<RaceItem> items = new List<RaceItem>();
            RaceItem stateRaceItem = null;
            if (ses != null && _tslSession != null && _tslSession.ID == ses.ID)
            {
                ItemType rit = _mappingTables.GetRaceItem(_tslSession.State);
                if (rit != ItemType.Not_Defined)
                {
                    // Uses the last emitted race time. Otherwise it uses the ms elapsed since
                    // _timeOffset, and if no offset has been captured, the default 0 leaves full
                    // Unix ms.
                    double curTime = _lastRaceTime > 0 ? _lastRaceTime : AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(DateTime.UtcNow) - _timeOffset.GetValueOrDefault();
                    stateRaceItem = new RaceItem()
                    {
                        ItemType = rit,
                        Name = ses.Name,
                        SessionId = LorroRixSession.Id,
                        PassingTime = ComputePassingTime(curTime),
                        RaceTime = curTime,
                    };
                    if (LorroRixRaceStart == null)
                    {
                        if (ses.ActualStart != null)
                        {
                            // On a green flag with a known start, the state item itself becomes
                            // the race start, with its times taken from the actual start. For any
                            // other state a separate start item is added first.
                            if (rit == ItemType.GreenFlag)
                            {
                                long sActStart = ses.ActualStart.Value;
                                stateRaceItem.ItemType = ItemType.RaceStart;
                                stateRaceItem.PassingTime = ConvertUnixTimestampToMillisecond(sActStart);
                                stateRaceItem.RaceTime = ComputeRaceTime(sActStart);
                                LorroRixRaceStart = stateRaceItem;
                            }
                            else
                            {
                                long sActStart = ses.ActualStart.Value;
                                RaceItem ri = new RaceItem()
                                {
                                    ItemType = ItemType.RaceStart,
                                    Name = ses.Name,
                                    SessionId = LorroRixSession.Id,
                                    PassingTime = ConvertUnixTimestampToMillisecond(sActStart),
                                    RaceTime = ComputeRaceTime(sActStart),
                                };
                                items.Add(ri);
                                LorroRixRaceStart = ri;
                            }

                        }
                        else if (rit == ItemType.GreenFlag)
                        {
                            // With a green flag but no start, the start is estimated from the
                            // session length and the time remaining. This also switches on
                            // time-of-day conversion for later passings.
                            if (_tslSession?.TimeRemaining != null && _tslSession?.LengthTime != null)
                            {
                                long timeRemaining = _tslSession.TimeRemaining.Value;
                                long sessionLength = _tslSession.LengthTime.Value;
                                if (sessionLength == 0 || timeRemaining == 0)
                                {
                                    return items;
                                }
                                _convertPassingTimeToTimeOfTheDay = true;
                                // Both lengths use provider units. Example: length 3,600,000,000
                                // and remaining 3,000,000,000 put the start 600,000,000 units (600
                                // s) before now × 1000, and the UTC offset is added back after
                                // that.
                                long start = (AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(DateTime.UtcNow) * 1000) - (sessionLength - timeRemaining);
                                if (_tslSession.UTCOffset != null)
                                {
                                    start += _tslSession.UTCOffset.Value;
                                }
                                _tslSession.ActualStart = start;
                                // Keeps an offset that was already captured, so elapsed times stay
                                // tied to the first start seen.
                                _timeOffset ??= AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(DateTime.UtcNow);
                                RaceItem ri = new RaceItem()
                                {
                                    ItemType = ItemType.RaceStart,
                                    Name = ses.Name,
                                    SessionId = LorroRixSession.Id,
                                    PassingTime = ConvertUnixTimestampToMillisecond(start),
                                    RaceTime = 0,
                                };
                                items.Add(ri);
                                LorroRixRaceStart = ri;
                            }
                        }
                    }

                    // Drops the state item when its passing time is not positive, for example the
                    // -1 returned before a start is known.
                    if (stateRaceItem.PassingTime > 0 && stateRaceItem.RaceTime >= 0)
                    {
                        items.Add(stateRaceItem);
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Replaces the held session and rebuilds the sector mapping. It puts the start on the same
        /// scale as passing times, captures the elapsed-time origin, and then queues any race
        /// items. It returns true only for a session with a positive ID. Malformed JSON makes
        /// JsonConvert throw, and nothing here catches it.
        /// </summary>
        protected bool HandleGetSessionData(string msg)
        {
            if (!string.IsNullOrEmpty(msg))
            {
                Session ses = JsonConvert.DeserializeObject<Session>(msg);
                if (ses != null && ses.ID > 0)
                {
                    if (ses.TrackSectors.IsNullOrEmpty())
                    {
                        _internalLogger.Error("The tracksectors list is empty.");
                    }
                    // Runs even after logging an empty sector list, so the mapping always matches
                    // the newest session.
                    _mappingTables.CreateIntermediatesMapping(ses.TrackSectors);
                    _tslSession = ses;

                    if (_tslSession.ActualStart.HasValue)
                    {
                        // The start receives the same time-of-day shift as each passing, so race
                        // times stay differences on one scale.
                        _tslSession.ActualStart = ConvertPassing(_tslSession.ActualStart.Value);
                    }
                    else if (LorroRixRaceStart != null)
                    {
                        // Restores the raw start from the stored race start, reversing
                        // ConvertUnixTimestampToMillisecond. Example: 5,000 ms with offset 200
                        // gives 5,000,200, which converts back to (5,000,200 - 200) / 1000 =
                        // 5,000.
                        _tslSession.ActualStart = 1000 * LorroRixRaceStart.PassingTime + (_tslSession != null && _tslSession.UTCOffset.HasValue ? _tslSession.UTCOffset.Value : 0);
                    }
                    // ses and _tslSession are the same object, so a start restored just above also
                    // counts here.
                    if (ses.ActualStart.HasValue && !_timeOffset.HasValue)
                    {
                        _timeOffset = AtomConverter.ConvertDateTimeToLongUnixEpochMilliseconde(DateTime.UtcNow);
                    }

                    IEnumerable<RaceItem> ris = ConvertToRaceItem(ses);
                    if (!ris.IsNullOrEmpty())
                    {
                        _fifos.AddRaceItem(ris);
                    }

                    return true;
                }
                else if (ses == null || ses.ID == 0)
                {
                    _internalLogger.Error("Invalid session object.");
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true for any non-empty message, even when the list is empty or JSON null; only
        /// an empty string returns false.
        /// </summary>
        protected bool HandleGetClassesData(string msg)
        {
            if (!string.IsNullOrEmpty(msg))
            {
                List<Classes> classes = JsonConvert.DeserializeObject<List<Classes>>(msg);
                if (!classes.IsNullOrEmpty())
                {
                    _mappingTables.CreateOrUpdateCarCategoryMapping(classes);
                }
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Feeds each classification through HandleClassification. It returns true for any
        /// non-empty message, whatever the list holds.
        /// </summary>
        protected bool HandleGetClassificationData(string msg)
        {
            if (!string.IsNullOrEmpty(msg))
            {
                List<Classification> items = JsonConvert.DeserializeObject<List<Classification>>(msg);
                if (!items.IsNullOrEmpty())
                {
                    foreach (Classification item in items)
                    {
                        HandleClassification(item);
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Converts each speed with the default flags, so entries for unmapped cars or without a
        /// valid start are parked.
        /// </summary>
        protected bool HandleGetIntermediatesSpeeds(string msg)
        {
            if (!string.IsNullOrEmpty(msg))
            {
                List<IntermediatesSpeed> items = JsonConvert.DeserializeObject<List<IntermediatesSpeed>>(msg);
                if (!items.IsNullOrEmpty())
                {
                    foreach (IntermediatesSpeed item in items)
                    {
                        ConvertToSpeedAc(item);
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Converts each sector time with the default flags, parking entries for unmapped cars,
        /// unknown sectors or a missing start.
        /// </summary>
        protected bool HandleGetIntermediatesTimes(string msg)
        {
            if (!string.IsNullOrEmpty(msg))
            {
                List<IntermediatesTimes> items = JsonConvert.DeserializeObject<List<IntermediatesTimes>>(msg);
                if (!items.IsNullOrEmpty())
                {
                    foreach (IntermediatesTimes item in items)
                    {
                        ConvertToIntermediateTime(item);
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Runs each competitor through ConvertToCar; the returned tuples are not passed on from
        /// here.
        /// </summary>
        protected bool HandleGetCompetitor(string msg)
        {
            if (!string.IsNullOrEmpty(msg))
            {
                List<Competitor> items = JsonConvert.DeserializeObject<List<Competitor>>(msg);
                if (!items.IsNullOrEmpty())
                {
                    foreach (Competitor item in items)
                    {
                        ConvertToCar(item);
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adds one sector sent after the session, and returns true for any non-empty message.
        /// </summary>
        protected bool HandleUpdateSector(string msg)
        {
            if (!string.IsNullOrEmpty(msg))
            {
                TrackSector sector = JsonConvert.DeserializeObject<TrackSector>(msg);
                if (sector != null)
                {
                    ConvertToSector(sector);
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Only when AddSectorMapping reports true are the times parked for this sector id
        /// replayed. They run with addFifoMissingCar false, so one still lacking a car mapping is
        /// not parked again.
        /// </summary>
        protected void ConvertToSector(TrackSector sector)
        {
            if (_mappingTables.AddSectorMapping(sector))
            {
                IEnumerable<IntermediatesTimes> missingSectors = _tempFifo.GetMissingSectors(sector.ID);
                if (!missingSectors.IsNullOrEmpty())
                {
                    foreach (IntermediatesTimes item in missingSectors)
                    {
                        ConvertToIntermediateTime(item, false);
                    }
                }
            }
        }
    }
}
