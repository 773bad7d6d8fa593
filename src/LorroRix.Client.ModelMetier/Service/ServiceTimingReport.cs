/*
 * Imports a timing report file for one session and sends its contents to the server one car at a
 * time. A parser and a row mapper are chosen by file type. Rows become per-lap statistics, and
 * only complete lines are kept. Cars and drivers not yet known for the current event are
 * registered. Every lap is then rebuilt as time objects (on-track marker, intermediates, speed
 * points, in/out, lap) on a timeline shifted so that zero is the start of the earliest recorded
 * lap. Passing times are the session date in Unix milliseconds plus that race time.
 */
namespace LorroRix.Client.ModelMetier.Service;

using Atom.Core;
using Atom.Mvp;
using LorroRix.Client.IService.Service;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

/// <summary>
/// Service de import des rapports de timing.
/// </summary>
public class ServiceTimingReport : Service<LorroRixClientModel>, IServiceTimingReport
{
    /// <summary>
    /// Initialise une nouvelle instance de la classe <see cref="ServiceTimingReport"/>.
    /// </summary>
    public ServiceTimingReport()
    {
    }

    /// <inheritdoc/>
    public void AskImportTimingReport(string filePath, long sessionId, TimingReportFileType fileType)
    {
        Guid batchImportedId = Guid.NewGuid();

        try
        {
            // Invalid arguments end the import silently, with nothing logged or sent.
            if (string.IsNullOrEmpty(filePath) || sessionId <= 0 || fileType == TimingReportFileType.None)
            {
                return;
            }

            // The session must already be known locally, because its date anchors every passing
            // time computed below.
            Session? session = this.Mdl.SessionManager.GetValue(sessionId);

            if (session == null)
            {
                return;
            }

            // The parser and the mapper are both picked by file type, and if either is missing the
            // import stops.
            ICodeSearch? parsingManager = ReaderFactory.GetParser(fileType);

            if (parsingManager == null)
            {
                return;
            }

            TimingDataReader? timingMapper = ReaderFactory.GetFileMapping(fileType);

            if (timingMapper == null)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
            });

            IEnumerable<KeyValueList>? reportContent = parsingManager.ReadRows(filePath);

            if (reportContent.IsNullOrEmpty())
            {
                return;
            }

            List<SessionStatistics> datasLine = new List<SessionStatistics>();
            // Keyed by car number and handed to the mapper on every row, so each mapping can see
            // the last accepted line of each car.
            var timesByFile = new Dictionary<string, SessionStatistics>();

            foreach (KeyValueList reportLine in reportContent)
            {
                SessionStatistics line = timingMapper.MapToLine(reportLine, timesByFile, session);

                // A row is kept only with a car number, a lap number of at least 1, a positive lap
                // time and total race time, and a positive driver id; a lap numbered 0, for
                // example, is dropped.
                if (!string.IsNullOrEmpty(line.NumberCar)
                    && line.LapNumber >= 1
                    && !(line.Laptime <= 0)
                    && !(line.TotalRaceTime <= 0)
                    && line.IdDriver > 0)
                {
                    datasLine.Add(line);
                    // Only accepted lines replace the per-car entry, so a rejected row never
                    // becomes the reference for that car's next row.
                    timesByFile[line.NumberCar] = line;
                }
                else
                {
                    continue;
                }
            }

            // Called before the car and driver lookups are built. Rows whose car number is still
            // not found for the current event are skipped later.
            InitPilotesAndCars(datasLine);

            // Both lookups ignore case. The first car with a given number wins, the first driver
            // with a given provider id wins, and drivers with an empty provider id are left out.
            Dictionary<string, long> carNumberToCarId = new Dictionary<string, long>(StringComparer.InvariantCultureIgnoreCase);
            var driverProviderIdToDriverId = new Dictionary<string, long>(StringComparer.InvariantCultureIgnoreCase);

            IList<Car>? cars = this.Mdl.CarManager.GetAllCarsByEvent(this.Mdl.SrvContextSelector.CurrentEventId, false);

            if (!cars.IsNullOrEmpty())
            {
                foreach (Car car in cars)
                {
                    if (!carNumberToCarId.ContainsKey(car.CarNumber))
                    {
                        carNumberToCarId.Add(car.CarNumber, car.Id);
                    }

                    var drivers = this.Mdl.SrvCarDriver.GetAllDrivers(car.Id);

                    if (!drivers.IsNullOrEmpty())
                    {
                        foreach (var driver in drivers)
                        {
                            if (!string.IsNullOrEmpty(driver.ProviderId) && !driverProviderIdToDriverId.ContainsKey(driver.ProviderId))
                            {
                                driverProviderIdToDriverId.Add(driver.ProviderId!, driver.Id);
                            }
                        }
                    }
                }
            }

            // Sorting by total race time gives chronological order across all cars. The earliest
            // entry sets delayStart, and a car's first appearance in this order receives its
            // on-track marker.
            SessionStatistics[] dataParcouru = datasLine.OrderBy(i => i.TotalRaceTime).ToArray();

            long startTimeStamp = session.DateSession.ConvertDateTimeToLongUnixEpochMilliseconde();

            // Example: if the earliest line has TotalRaceTime 95000 and Laptime 90000, delayStart
            // is 5000, so a lap ending at 185000 gets race time 180000.
            double delayStart = InitRaceItems(dataParcouru, startTimeStamp, sessionId);

            var times = new Dictionary<long, List<ITimeObject>>();

            // Holds the cars that have already received their CarOnTrack entry; Contains is a
            // linear search per row.
            List<long> piste = new List<long>();

            foreach (SessionStatistics data in dataParcouru)
            {
                long carId = -1;

                if (carNumberToCarId.TryGetValue(data.NumberCar, out carId) == false)
                {
                    continue;
                }

                long driverId = -1;
                // On a miss TryGetValue overwrites the -1 with 0, which becomes a null DriverId on
                // the lap below.
                driverProviderIdToDriverId.TryGetValue(data.DriverProviderId, out driverId);

                double raceTime = data.TotalRaceTime - delayStart;

                if (!times.ContainsKey(carId))
                {
                    times[carId] = new List<ITimeObject>();
                }

                // The first lap seen for a car adds a CarOnTrack marker at that lap's start,
                // always numbered lap 1. Example: race time 180000 with Laptime 90000 puts the
                // marker at 90000.
                if (!piste.Contains(carId))
                {
                    times[carId].Add(
                        new InOutTime()
                        {
                            CarId = carId,
                            LapNumber = 1,
                            PassingTime = CalcPassingTime(startTimeStamp, raceTime - data.Laptime),
                            RaceTime = raceTime - data.Laptime,
                            SessionId = sessionId,
                            TimeType = TimeType.CarOnTrack
                        });

                    piste.Add(carId);
                }

                // Within a car's list, the lap's intermediates, speed points and in/out times come
                // before the lap itself, and that order is kept when the list is split up below.
                InterTime[] interTimes = CalcIntermediariesTimes(data, startTimeStamp, delayStart, carId, sessionId);

                if (!interTimes.IsNullOrEmpty())
                {
                    times[carId].AddRange(interTimes);
                }

                SpeedAc[] speedXTimes = CalcSpeedC(data, startTimeStamp, delayStart, carId, sessionId);

                if (!speedXTimes.IsNullOrEmpty())
                {
                    times[carId].AddRange(speedXTimes);
                }

                InOutTime[] inOutTimes = CalcInOutTimes(data, startTimeStamp, delayStart, carId, sessionId);

                if (!inOutTimes.IsNullOrEmpty())
                {
                    times[carId].AddRange(inOutTimes);
                }

                LapTime lapTime = new LapTime()
                {
                    CarId = carId,
                    DriverId = driverId <= 0 ? null : driverId,
                    IsUsed = data.IsUsed,
                    LapNumber = data.LapNumber,
                    Laptime = data.Laptime,
                    PassingTime = CalcPassingTime(startTimeStamp, raceTime),
                    RaceTime = raceTime,
                    SessionId = sessionId,
                    TimeType = data.TimeType,
                };

                times[carId].Add(lapTime);
            }

            // Empty when no accepted row matched a car of the current event.
            if (times.IsNullOrEmpty())
            {
                return;
            }

            // Each message carries its 1-based position and the car count, so the third of five
            // cars is sent with index 3 and nbCars 5.
            int nbCars = times.Count;
            int index = 1;

            foreach (KeyValuePair<long, List<ITimeObject>> carInfo in times)
            {
                var interTimes = new List<InterTime>();
                var inOutTimes = new List<InOutTime>();
                var speedxTimes = new List<SpeedAc>();
                var lapTimes = new List<LapTime>();

                // Objects are split by concrete type, and an object matching none of the four
                // types is not sent.
                foreach (ITimeObject timeObject in carInfo.Value)
                {
                    if (timeObject is InterTime)
                    {
                        interTimes.Add(timeObject as InterTime);
                    }
                    else if (timeObject is InOutTime)
                    {
                        inOutTimes.Add(timeObject as InOutTime);
                    }
                    else if (timeObject is SpeedAc)
                    {
                        speedxTimes.Add(timeObject as SpeedAc);
                    }
                    else if (timeObject is LapTime)
                    {
                        lapTimes.Add(timeObject as LapTime);
                    }
                }

                var msg = new WcfMsgImportTimingReport(
                    new WcfMsgImportTimingReport.Arguments(
                        this.Mdl.InstanceID,
                        carInfo.Key,
                        sessionId,
                        [.. lapTimes],
                        [.. interTimes],
                        [.. speedxTimes],
                        [.. inOutTimes],
                        nbCars,
                            index),
                    nbCars,
                    index);

                Application.Current.Dispatcher.Invoke(() =>
                {
                });

                // Messages are sent synchronously one car at a time. The save notification follows
                // only after every car has been sent.
                this.Mdl.SrvWcfClient.SendWcfMsgSynchrone(msg);

                index++;
            }

            this.SendMvpMsg(MVCMessagesName.TiminsReportSave, sessionId);
        }
        catch (Exception ex)
        {
            // Any exception is logged with its message only. Cars already sent stay sent, and the
            // save notification is not raised.
            this.Logger.Error("[Import Timing Report] " + ex.Message);
        }
        finally
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
            });
        }
    }

    /// <summary>
    /// The cast drops the fraction toward zero: start 1000 and race time 250.7 give 1250.
    /// </summary>
    private long CalcPassingTime(long startTimeStamp, double raceTime)
    {
        return startTimeStamp + (long)raceTime;
    }

    /// <summary>
    /// Collects cars missing from the current event together with their drivers, and new drivers
    /// for cars that are already stored, then asks for each group to be stored in one call. A
    /// stored car with no stored drivers gets no driver here, because the new-driver check needs at
    /// least one existing driver. Errors are logged and not rethrown, so the import goes on.
    /// </summary>
    private void InitPilotesAndCars(IEnumerable<SessionStatistics> datas)
    {
        try
        {
            if (datas.IsNullOrEmpty())
            {
                return;
            }

            long idEvent = this.Mdl.SrvContextSelector.CurrentEventId;

            // Read once. A car first seen during this call is not in this list, so repeated
            // numbers are resolved through carsToAdd.
            IList<Car> carsInDb = this.Mdl.CarManager.GetAllCarsByEvent(idEvent, false);

            var carsToAdd = new Dictionary<string, Car>();
            var driversToUpsert = new Dictionary<string, Driver>();

            foreach (SessionStatistics data in datas)
            {
                // Exact, case-sensitive match on car number, unlike the ignore-case lookup used
                // during the import.
                Car? car = carsInDb.FirstOrDefault(u => u.CarNumber == data.NumberCar);

                IEnumerable<Driver>? driversInDb = null;

                if (car != null)
                {
                    driversInDb = this.Mdl.DrvManager.GetAllDriversByCar(car.Id);

                    if (!driversInDb.IsNullOrEmpty() && !driversInDb.Any(u => u.ProviderId == data.DriverProviderId))
                    {
                        var driver = new Driver()
                        {
                            CarId = car.Id,
                            Name = data.PilotName,
                            ProviderId = data.DriverProviderId,
                            IsUsed = true
                        };

                        // Keyed by provider id, so the first row for a provider id decides the
                        // driver's name and car.
                        if (!driversToUpsert.ContainsKey(driver.ProviderId))
                        {
                            driversToUpsert.Add(driver.ProviderId, driver);
                        }
                    }
                }
                else
                {
                    Car carToUpsert = null;

                    // Several rows for the same new car share one Car instance, which then gathers
                    // all their drivers.
                    if (!carsToAdd.ContainsKey(data.NumberCar))
                    {
                        carToUpsert = new Car()
                        {
                            CarNumber = data.NumberCar,
                            Category = data.Category,
                            EventId = idEvent,
                            ProviderId = data.CarProviderId,
                            TeamName = data.TeamName,
                        };

                        carsToAdd.Add(carToUpsert.CarNumber, carToUpsert);
                    }
                    else
                    {
                        carToUpsert = carsToAdd[data.NumberCar];
                    }

                    // The cast requires a new Car's Drivers collection to be a List<Driver>. A
                    // driver is added once per provider id for each new car.
                    if (!carToUpsert.Drivers.Any(u => u.ProviderId == data.DriverProviderId))
                    {
                        ((List<Driver>)carToUpsert.Drivers).Add(
                            new Driver() { Name = data.PilotName, ProviderId = data.DriverProviderId, IsUsed = true });
                    }
                }
            }

            // Both requests are made once, after the loop. An exception earlier in the method
            // means neither is made.
            this.Mdl.SrvCarDriver.AskSetCars(carsToAdd.Values);
            this.Mdl.SrvCarDriver.AskSetDrivers(driversToUpsert.Values);
        }
        catch (Exception ex)
        {
            this.Logger.Error($"[Timing Report] {ex.Message}");
        }
    }

    /// <summary>
    /// Expects lines sorted by total race time: the first gives delayStart (the start of the
    /// earliest lap), and the last gives the finish. It stores start and finish race items and
    /// returns delayStart, or 0 for no lines.
    /// </summary>
    private double InitRaceItems(IEnumerable<SessionStatistics> datas, long startTimeStamp, long sessionId)
    {
        if (datas.IsNullOrEmpty())
        {
            return 0;
        }

        SessionStatistics first = datas.First();
        SessionStatistics last = datas.Last();
        double delayStart = first.TotalRaceTime - first.Laptime;

        var startRaceItem = new RaceItem()
        {
            ItemType = ItemType.RaceStart,
            RaceTime = 0,
            PassingTime = startTimeStamp,
            SessionId = sessionId
        };

        // Finish race time is the last line's total minus delayStart, so with a last total of
        // 400000 and delayStart 5000 it is 395000.
        var endRaceItem = new RaceItem()
        {
            ItemType = ItemType.RaceFinished,
            RaceTime = last.TotalRaceTime - delayStart,
            PassingTime = CalcPassingTime(startTimeStamp, last.TotalRaceTime - delayStart),
            SessionId = sessionId
        };

        var racesItems = new List<RaceItem>() { startRaceItem, endRaceItem };

        this.Mdl.SrvRaceItem.AskSetRaceItems(racesItems);

        return delayStart;
    }

    private InterTime[] CalcIntermediariesTimes(SessionStatistics dataline, long startTimeStamp, double delayStart, long carId, long sessionId)
    {
        var intermediateTimes = new List<InterTime>();

        // No intermediates gives an empty array, not null.
        if (dataline.IntermediatesTimes.IsNullOrEmpty())
        {
            return intermediateTimes.ToArray();
        }

        // Starts at the lap's start on the shifted timeline, and each sector is added in key
        // order. Example: lap start 90000 with sectors 30000 and 31000 gives 120000 and 151000.
        double delayEndTimings = dataline.TotalRaceTime - delayStart - dataline.Laptime;

        foreach (KeyValuePair<TimeType, double> times in dataline.IntermediatesTimes.OrderBy(i => i.Key))
        {
            delayEndTimings += times.Value;

            intermediateTimes.Add(new InterTime()
            {
                CarId = carId,
                IntermediaryTime = times.Value,
                LapNumber = dataline.LapNumber,
                PassingTime = CalcPassingTime(startTimeStamp, delayEndTimings),
                RaceTime = delayEndTimings,
                SessionId = sessionId,
                TimeType = times.Key,
            });
        }

        return intermediateTimes.ToArray();
    }

    private SpeedAc[] CalcSpeedC(SessionStatistics dataline, long startTimeStamp, double delayStart, long carId, long sessionId)
    {
        var intermediateTimes = new List<SpeedAc>();

        if (dataline.SpeedAcsTime.IsNullOrEmpty())
        {
            return intermediateTimes.ToArray();
        }

        double delayEndTimings = dataline.TotalRaceTime - delayStart - dataline.Laptime;
        // Speed points have no time of their own, so the lap is split into count+1 equal slices.
        // Example: Laptime 90000 with two speeds places them 30000 and 60000 after the lap start.
        double timeCutted = dataline.Laptime / (dataline.SpeedAcsTime.Count() + 1);

        foreach (KeyValuePair<SpeedType, double> times in dataline.SpeedAcsTime.OrderBy(i => i.Key))
        {
            delayEndTimings = delayEndTimings + timeCutted;

            intermediateTimes.Add(new SpeedAc()
            {
                CarId = carId,
                SpeedAcInfo = (float)times.Value,
                SpeedAcType = times.Key,
                LapNumber = dataline.LapNumber,
                PassingTime = CalcPassingTime(startTimeStamp, delayEndTimings),
                RaceTime = delayEndTimings,
                SessionId = sessionId,
            });
        }

        return intermediateTimes.ToArray();
    }

    private InOutTime[] CalcInOutTimes(SessionStatistics dataline, long startTimeStamp, double delayStart, long carId, long sessionId)
    {
        var intermediateTimes = new List<InOutTime>();

        if (dataline.InAndOutTimes.IsNullOrEmpty())
        {
            return intermediateTimes.ToArray();
        }

        // Fallback time for in/out entries: the lap's end on the shifted timeline.
        double delayEndTimings = dataline.TotalRaceTime - delayStart;

        foreach (KeyValuePair<TimeType, Sample> times in dataline.InAndOutTimes)
        {
            // Keys other than IN and OUT produce nothing.
            switch (times.Key)
            {
                case TimeType.IN:
                    // A positive TimeIn is on the report's raw timeline and is shifted by
                    // delayStart. A zero or negative value falls back to the lap end.
                    double timingIn = times.Value.TimeIn <= 0 ? delayEndTimings : times.Value.TimeIn - delayStart;

                    var inTime = new InOutTime()
                    {
                        CarId = carId,
                        SessionId = sessionId,
                        LapNumber = dataline.LapNumber,
                        TimeType = TimeType.IN,
                        PassingTime = CalcPassingTime(startTimeStamp, timingIn),
                        RaceTime = timingIn,
                    };

                    intermediateTimes.Add(inTime);
                    break;

                case TimeType.OUT:
                    double timingOut = times.Value.TimeIn <= 0 ? delayEndTimings : times.Value.TimeIn - delayStart;
                    // A negative or zero in/out duration is stored as 0.
                    double inOutTime = times.Value.InOutTime <= 0 ? 0 : times.Value.InOutTime;

                    var outTime = new InOutTime()
                    {
                        CarId = carId,
                        SessionId = sessionId,
                        LapNumber = dataline.LapNumber,
                        TimeType = TimeType.OUT,
                        PassingTime = CalcPassingTime(startTimeStamp, timingOut),
                        RaceTime = timingOut,
                        InOut_Time = inOutTime,
                    };

                    intermediateTimes.Add(outTime);
                    break;
            }
        }

        return intermediateTimes.ToArray();
    }
}
