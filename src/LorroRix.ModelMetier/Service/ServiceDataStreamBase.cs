/*
 * Drains a FIFO of timing-feed data in a polling loop, stores each batch through the database
 * repositories, and broadcasts whatever was stored to all clients. The feed data covers cars, pit
 * in/out times, intermediate times, GPS, lap times, speed records, race items and race messages.
 * ListenForDataStream pulls bounded batches with a 50 ms pause between passes until cancelled,
 * then flushes the remaining race items and GPS with a forced save. GPS points are buffered per
 * car in memory: positive-lap points are attached to lap times when those arrive, while
 * negative-lap (safety car) points are turned into synthetic lap times once three minutes of feed
 * time have passed. Car and driver provider IDs are registered in the FIFO's mapping tables as
 * cars are saved, and InitializeMappingTables seeds those tables from the event's stored cars and
 * drivers.
 */
#nullable enable

using Atom;
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.IDatabase;
using LorroRix.IService;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Atom.Media;
using NLog;
using System.Threading;

namespace LorroRix.ModelMetier.Service;

public abstract class ServiceDataStreamBase : Atom.Mvp.Service<LorroRixModel>, IServiceDataStreamBase
{
    #region ALL DATA IN WORKING TABLES
    protected int[] _canUpdateRaceTimeStream = { (int)EDataStream.Tsl_Timing };
    /*
     Dictionnary<CarId, List<Gps>>   List of all Gps location (in order of receive) received during the current Lap
     */
    private readonly Dictionary<long, List<Gps>> _carGps = new();
    /// <summary>
    /// Per car id, the GPS points with a negative lap number; SetGps empties this whole dictionary
    /// each time it writes safety car laps.
    /// </summary>
    private readonly Dictionary<long, List<Gps>> _safetyCarGps = new();

    /* 
     Time in ms for the last safety car Gps save (auto lapTime for SC)
     */
    private long _safetyCarGpsLastSaveTime = 0;
    /// <summary>
    /// 60 * 3 * 1000 = 180000 ms, compared against GPS receive times, so the interval runs on feed
    /// time rather than on the wall clock.
    /// </summary>
    protected const int SafetyCarGpsSaveInterval = 60 * 3 * 1000; // 3 minutes to ms

    /// <summary>
    /// Supplies every batch and holds the provider-id mapping tables; it must be assigned before
    /// ListenForDataStream or either SetCars runs, since they dereference it directly.
    /// </summary>
    protected FifoDataStream? _fifos;
    /// <summary>
    /// Cleared by StopListeningTask together with the cancellation source below.
    /// </summary>
    protected Task? _dataStreamListenerTask;
    protected Task? _dataStreamProviderTask;
    /// <summary>
    /// Cancelling this source is what ends the do-while loop in ListenForDataStream;
    /// StopListeningTask cancels, disposes and nulls it.
    /// </summary>
    protected CancellationTokenSource? _dataStreamListenerTaskCancellationSource;
    protected CancellationToken _dataStreamListenerTaskCancellationToken;
    /// <summary>
    /// Forwarded as-is inside every race-item broadcast built by SetRaceItems.
    /// </summary>
    protected bool _canUseRaceItemUpdateRaceTime;
    #endregion

    #region OVERRIDEN ATTRIBUTS
    /// <summary>
    /// Read by the public SetCars; a null value skips the session car-list update.
    /// </summary>
    public abstract Session CurrentSession { get; }
    /// <summary>
    /// A null event skips the pit-position alignment in both SetCars overloads.
    /// </summary>
    public abstract Event CurrentEvent { get; }
    #endregion


    private readonly IDbManager _db;
    public IDbManager Db => _db;


    public ServiceDataStreamBase(IDbManager db)
    {
        _db = db;
    }

    /// <summary>
    /// Aligns new cars' pit position with the track, saves the cars, adds their ids to the current
    /// session, and updates the FIFO mappings. It then broadcasts cars, drivers and, when changed,
    /// the session, either inline or on a thread-pool task. The ref outputs are only assigned when
    /// the repository reports saved cars and drivers, so callers should start them at null.
    /// </summary>
    public void SetCars(IEnumerable<Car> cars, bool sendToClientInNewTask, ref IEnumerable<string>? updatedCarsProvidersId, ref IEnumerable<string>? updatedDriversProviderIds)
    {
        try
        {
            if (!cars.IsNullOrEmpty())
            {
                if (CurrentEvent != null)
                {
                    var track = Mdl.SrvTrack.GetEventTrack(CurrentEvent.Id);

                    if (track != null)
                    {
                        foreach (var car in cars)
                        {
                            // Only cars not yet stored (Id 0) are aligned: when the track has
                            // IsFLoutsideINOUT they are forced to FL_IN_PIT_OUT, otherwise an
                            // FL_IN_PIT_OUT value becomes IN_FL_PIT_OUT and any other value is
                            // kept.
                            if (car.Id == 0)
                            {
                                if (car.PitPosition == CarPitStopPosition.FL_IN_PIT_OUT && !track.IsFLoutsideINOUT)
                                {
                                    car.PitPosition = CarPitStopPosition.IN_FL_PIT_OUT;
                                }
                                else if (car.PitPosition != CarPitStopPosition.FL_IN_PIT_OUT && track.IsFLoutsideINOUT)
                                {
                                    car.PitPosition = CarPitStopPosition.FL_IN_PIT_OUT;
                                }
                            }
                        }
                    }
                }

                // The repository returns only the cars it actually stored or changed, and
                // everything below works from that result rather than from the input.
                var updatedCars = _db.CarDriverRepo.SetCars(cars, true);

                if (!updatedCars.IsNullOrEmpty())
                {
                    //maj la session en cours avec le numero de la voiture si necessaire
                    var sendSessionUpdated = false;
                    if (CurrentSession != null)
                    {
                        //si un ajout n'est pas un ajout, mais une modif
                        if (CurrentSession.AddCars(updatedCars.Select(x => x.Id).ToArray()))
                        {
                            // The session is persisted only when AddCars reports a change, and the
                            // save's result decides whether the session is broadcast.
                            sendSessionUpdated = _db.EventSessionRepo.UpdateSessionCarList(CurrentSession);
                        }
                    }

                    // Mapping is refreshed right after the save so later batches can translate
                    // provider IDs; the returned ids go back to the caller for SendMapChanged.
                    updatedCarsProvidersId = _fifos.AddCarMapping(updatedCars.Select(x => (x.ProviderId, x)), false);


                    // Drivers are flattened from the saved cars with null entries dropped, and
                    // materialised once because both the mapping and the broadcast use them.
                    var updatedDrivers = updatedCars.SelectMany(x => x.Drivers).Where(d => d != null).ToArray();
                    var driverIds = updatedDrivers.Select(x => (x.ProviderId, x.Id));

                    if (!driverIds.IsNullOrEmpty())
                    {
                        updatedDriversProviderIds = _fifos.AddDriverMapping(driverIds, false);
                    }

                    // Captures the saved cars, drivers and session flag. When it runs through
                    // Task.Run it reads CurrentSession at send time, and exceptions thrown there
                    // are not caught by this method's catch block.
                    void sendToClients()
                    {
                        // The request arguments are empty; clients read the saved cars from
                        // Result, the same pattern used by every broadcast in this class.
                        var msg = new WcfMsgSetCars(new WcfMsgSetCars.Arguments(Array.Empty<Car>(), Guid.Empty));
                        msg.Result = new WcfMsgSetCars.Results(updatedCars.ToArray(), Guid.Empty);
                        Mdl.GrpcServer.SendToAllClient(msg);

                        if (!updatedDrivers.IsNullOrEmpty())
                        {
                            var msgDriver = new WcfMsgSetDrivers(new WcfMsgSetDrivers.Arguments(Array.Empty<Driver>(), Guid.Empty));
                            msgDriver.Result = new WcfMsgSetDrivers.Results(updatedDrivers.ToArray(), Guid.Empty);
                            Mdl.GrpcServer.SendToAllClient(msgDriver);
                        }

                        if (sendSessionUpdated)
                        {
                            var msgSession = new WcfMsgSetSession(new WcfMsgSetSession.Arguments(CurrentSession, Guid.Empty));
                            msgSession.Result = new WcfMsgSetSession.Results(CurrentSession, Guid.Empty);
                            Mdl.GrpcServer.SendToAllClient(msgSession);
                        }
                    }

                    if (sendToClientInNewTask)
                    {
                        // Fire-and-forget, so the caller continues without waiting for the
                        // broadcasts to finish.
                        _ = Task.Run(sendToClients);
                    }
                    else
                    {
                        sendToClients();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Only the message is logged; a ref output assigned before the exception keeps its
            // value.
            Logger.Error("ServiceDataStreamBase.SetCars : " + ex.Message);
        }
    }

    /// <summary>
    /// Override this function if you want to have something done when we detect
    /// that a new session is coming but no special action is done after this detection log is done
    /// return true if you want to stop the ListenerThread
    /// </summary>
    protected virtual bool CheckNewSessionDetected()
    {
        // The default never stops the loop in ListenForDataStream.
        return false;
    }

    /// <summary>
    /// Override this function if the class inherited want the clear something when SessionOut
    /// </summary>
    protected virtual void ClearCurrentWorkingData()
    {
        // Resetting the save time to 0 makes the next SetGps take its newest safety car receive
        // time as a fresh baseline.
        try
        {
            _safetyCarGpsLastSaveTime = 0;
            _carGps?.Clear();
            _safetyCarGps?.Clear();
        }
        catch (Exception ex)
        {
            Logger.Warn($"{GetType().Name}.ClearCurrentWorkingData err: {ex.Message}");
        }
    }


    /// <summary>
    /// Cancels the listener loop but does not wait for it; the loop only notices cancellation at
    /// the end of its current pass.
    /// </summary>
    protected void StopListeningTask()
    {
        if (_dataStreamListenerTaskCancellationSource != null)
        {
            _dataStreamListenerTaskCancellationSource.Cancel();
            _dataStreamListenerTaskCancellationSource.Dispose();
            _dataStreamListenerTaskCancellationSource = null;
        }

        try
        {
            // Task.Dispose throws when the task has not completed, which lands in the catch; the
            // field is nulled in every case.
            _dataStreamListenerTask?.Dispose();
        }
        catch (Exception ex)
        {
            Logger.Warn($"{GetType().Name}.StopListeningTask err: {ex.Message}");
        }
        finally
        {
            _dataStreamListenerTask = null;
        }
    }


    /// <summary>
    /// Same dispose-and-null pattern as StopListeningTask, but no cancellation is involved; virtual
    /// so subclasses can stop their provider differently.
    /// </summary>
    protected virtual void StopStreamingTask()
    {
        if (_dataStreamProviderTask != null)
        {
            try
            {
                _dataStreamProviderTask.Dispose();
            }
            catch (Exception ex)
            {
                Logger.Warn($"{GetType().Name}.StopStreamingTask err: {ex.Message}");
            }
            finally
            {
                _dataStreamProviderTask = null;
            }
        }
    }


    /// <summary>
    /// Runs at least one pass because the token is checked only at the bottom, and Task.Delay
    /// ignores it, so a stop takes up to one pass plus 50 ms. Cars are handled first so the
    /// mappings are current before the other record types in the same pass are read. Each pass is
    /// capped at 100 cars, 2000 GPS points and 500 of every other type.
    /// </summary>
    protected async Task<object?> ListenForDataStream(CancellationToken ct)
    {
        do
        {
            // An early return also skips the final flush of remaining race items and GPS below.
            if (CheckNewSessionDetected())
            {
                return null;
            }

            IEnumerable<string>? updatedCarsProvidersId = null;
            IEnumerable<string>? updatedDriversProviderIds = null;

            var carsFromFifo = _fifos.TakeCars(100);
            // Uses the public overload with inline sending, so the broadcasts finish before the
            // mappings are reported.
            SetCars(carsFromFifo, false, ref updatedCarsProvidersId, ref updatedDriversProviderIds);

            // Both arguments stay null when no cars or drivers were saved in this pass.
            _fifos.SendMapChanged(updatedCarsProvidersId, updatedDriversProviderIds);

            var inOuts = _fifos.TakeInOutTimes(500);
            SetInOuts(inOuts);

            var inters = _fifos.TakeInterTimes(500);
            SetInterTimes(inters);


            // GPS is buffered before lap times are read, so points arriving in the same pass as
            // their lap time can still be attached to it by SetLaptimes.
            IEnumerable<Gps> gpss = _fifos.TakeGps(2000);

            var gpsList = gpss?.ToArray();

            // Without forceSave, safety car points are written only once the three-minute interval
            // has elapsed.
            SetGps(gpsList, false);

            var laptimes = _fifos.TakeLapTimes(500);
            SetLaptimes(laptimes);

            var speedAcs = _fifos.TakeSpeedAcs(500);
            SetSpeedAcs(speedAcs);

            var raceItems = _fifos.TakeRaceItems(500);
            SetRaceItems(raceItems);

            var raceMsgs = _fifos.TakeRaceMessages(500);
            SetRaceMessages(raceMsgs);

            await Task.Delay(50);
        } 
        while (!ct.IsCancellationRequested);

        //réception de toutes les données .... du fifo avant de sortir de la boucle
        try
        {
            // After cancellation only race items and GPS are drained; the other record types left
            // in the FIFO are not processed here. forceSave writes whatever safety car points are
            // buffered regardless of the interval.
            var raceItems = _fifos.GetAllRemainingRaceItem();
            SetRaceItems(raceItems);
            var gpsRemainings = _fifos.GetAllRemainingGps().ToArray();
            SetGps(gpsRemainings, forceSave: true);
        }
        catch (Exception ex)
        {
            Logger.Error(ex.Message);
        }

        return null;
    }


    /// <summary>
    /// Same save, mapping and broadcast flow as the public overload, but it never touches the
    /// current session and always sends inline.
    /// </summary>
    protected void SetCars(IEnumerable<Car> cars, ref IEnumerable<string>? updatedCarsProvidersId, ref IEnumerable<string>? updatedDriversProviderIds)
    {
        try
        {
            if (!cars.IsNullOrEmpty())
            {
                if (CurrentEvent != null)
                {
                    var track = Mdl.SrvTrack.GetEventTrack(CurrentEvent.Id);

                    if (track != null)
                    {
                        foreach (var car in cars)
                        {
                            if (car.Id == 0)
                            {
                                if (car.PitPosition == CarPitStopPosition.FL_IN_PIT_OUT && !track.IsFLoutsideINOUT)
                                {
                                    car.PitPosition = CarPitStopPosition.IN_FL_PIT_OUT;
                                }
                                else if (car.PitPosition != CarPitStopPosition.FL_IN_PIT_OUT && track.IsFLoutsideINOUT)
                                {
                                    car.PitPosition = CarPitStopPosition.FL_IN_PIT_OUT;
                                }
                            }
                        }
                    }
                }

                var updatedCars = _db.CarDriverRepo.SetCars(cars, true);

                if (!updatedCars.IsNullOrEmpty())
                {
                    // Avant toute chose, on met à jour les tables de mapping correspondant aux voitures
                    // et les pilotes. Il faut faire ça immédiatement parce qu'on va se servir des informations
                    // des tables de mapping en ligne juste après pour convertir les ID provenant du protocole
                    // en ID de la base de données.
                    updatedCarsProvidersId = _fifos.AddCarMapping(updatedCars.Select(x => (x.ProviderId, x)), false);

                    var updatedDrivers = updatedCars.SelectMany(x => x.Drivers).Where(d => d != null).ToArray();

                    var driverIds = updatedDrivers.Select(x => (x.ProviderId, x.Id));
                    if (!driverIds.IsNullOrEmpty())
                    {
                        updatedDriversProviderIds = _fifos.AddDriverMapping(driverIds, false);
                    }

                    var msg = new WcfMsgSetCars(new WcfMsgSetCars.Arguments(Array.Empty<Car>(), Guid.Empty));
                    msg.Result = new WcfMsgSetCars.Results(updatedCars.ToArray(), Guid.Empty);
                    Mdl.GrpcServer.SendToAllClient(msg);

                    if (!updatedDrivers.IsNullOrEmpty())
                    {
                        var msgDriver = new WcfMsgSetDrivers(new WcfMsgSetDrivers.Arguments(Array.Empty<Driver>(), Guid.Empty));
                        msgDriver.Result = new WcfMsgSetDrivers.Results(updatedDrivers.ToArray(), Guid.Empty);
                        Mdl.GrpcServer.SendToAllClient(msgDriver);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error("ServiceDataStreamBase.SetCars : " + ex.Message);
        }
    }


    /// <summary>
    /// Saves pit in/out times and broadcasts them, then invalidates the lap time they belong to. It
    /// looks up the lap by the time's car, session and lap number, so the lap gets recalculated.
    /// Invalidated laps are saved and re-sent with IsUsed false.
    /// </summary>
    protected void SetInOuts(IEnumerable<InOutTime> inOuts)
    {
        try
        {
            if (!inOuts.IsNullOrEmpty())
            {
                //si save => avec envoi dans function 
                var updatedInOuts = _db.TimeRepo.SetInouts(inOuts, true);

                if (!updatedInOuts.IsNullOrEmpty())
                {
                    var msg = new WcfMsgSetInOutTimes(new WcfMsgSetInOutTimes.Arguments(Array.Empty<InOutTime>(), Guid.Empty));
                    msg.Result = new WcfMsgSetInOutTimes.Results(updatedInOuts.ToArray(), Guid.Empty);
                    Mdl.GrpcServer.SendToAllClient(msg);

                    var lapTimeToDelete = new List<LapTime>();

                    // On vient de recevoir une modification d'entrée ou de sortie des stands.
                    // Si le temps de tour associé à ce temps est valide alors on l'invalide comme si on venait de
                    // faire une action sur Turn On / Turn Off sur le tour. Le but étant de recalculer un nouveau temps.
                    foreach (var it in updatedInOuts)
                    {
                        // Only IN and OUT entries affect lap times; other time types are saved and
                        // sent but cause no invalidation.
                        if (it.TimeType == TimeType.IN || it.TimeType == TimeType.OUT)
                        {
                            // On récupère le temps de tour associé au temps
                            var updatedLapTime = _db.TimeRepo.GetLapTimeByCarAndSessionAndLapNumber(it.CarId, it.SessionId, it.LapNumber);

                            // Si il est valide alors on l'invalide
                            if (updatedLapTime != null && updatedLapTime.IsUsed)
                            {
                                updatedLapTime.IsUsed = false;

                                lapTimeToDelete.Add(updatedLapTime);
                            }
                        }
                    }

                    if (!lapTimeToDelete.IsNullOrEmpty())
                    {
                        // On sauvegarde les nouveaux temps invalides
                        var savedLapTimeToDelete = _db.TimeRepo.SetLapTimes(lapTimeToDelete, true);

                        if (!savedLapTimeToDelete.IsNullOrEmpty())
                        {
                            // Il faudra également informer les clients des temps de tours à supprimer.
                            var msgLaptimes = new WcfMsgSetLapTimes(new WcfMsgSetLapTimes.Arguments(Array.Empty<LapTime>(), Guid.Empty));
                            msgLaptimes.Result = new WcfMsgSetLapTimes.Results(savedLapTimeToDelete.ToArray(), Guid.Empty);
                            Mdl.GrpcServer.SendToAllClient(msgLaptimes);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error("ServiceDataStreamBase.SetInOuts : " + ex.Message);
        }
    }


    /// <summary>
    /// Saves intermediate times and broadcasts the ones the repository reports as stored; empty
    /// input does nothing.
    /// </summary>
    protected void SetInterTimes(IEnumerable<InterTime> inters)
    {
        try
        {
            //si save => avec envoi dans function 
            if (!inters.IsNullOrEmpty())
            {
                var updatedInters = _db.TimeRepo.SetIntermediaries(inters, true);

                if (!updatedInters.IsNullOrEmpty())
                {
                    var msg = new WcfMsgSetInterTimes(new WcfMsgSetInterTimes.Arguments(Array.Empty<InterTime>(), Guid.Empty));
                    msg.Result = new WcfMsgSetInterTimes.Results(updatedInters.ToArray(), Guid.Empty);
                    Mdl.GrpcServer.SendToAllClient(msg);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error("ServiceDataStreamBase.SetInterTimes : " + ex.Message);
        }
    }


    /// <summary>
    /// Saves lap times and broadcasts them first so clients receive their database ids. It then
    /// attaches the buffered GPS points of each lap, matched by car, lap number and session, as a
    /// GpsInfo. Coordinates are scaled by 1,000,000 and rounded to int, so 48.8566123 becomes
    /// 48856612.
    /// </summary>
    protected void SetLaptimes(IEnumerable<LapTime> laptimes)
    {
        try
        {
            if (!laptimes.IsNullOrEmpty())
            {
                //si save => avec envoi dans function 
                // Make sure to materialize the list only once (we can have very long list)
                var updatedLaptimes = _db.TimeRepo.SetLapTimes(laptimes, true)?.ToArray();

                if (!updatedLaptimes.IsNullOrEmpty())
                {

                    // on envoi une fois pour nouvelle démarche (avoir lapid)
                    var msg = new WcfMsgSetLapTimes(new WcfMsgSetLapTimes.Arguments(Array.Empty<LapTime>(), Guid.Empty));
                    msg.Result = new WcfMsgSetLapTimes.Results(updatedLaptimes, Guid.Empty);
                    Mdl.GrpcServer.SendToAllClient(msg);


                    List<GpsInfo> geolocations = new List<GpsInfo>();
                    List<(long CarId, int Lap)> lapNumbers = new();
                    foreach (var lapTime in updatedLaptimes)
                    {
                        // Cars with no buffered points are skipped, so their laps get no GpsInfo.
                        if (_carGps.ContainsKey(lapTime.CarId))
                        {
                            var positions = _carGps[lapTime.CarId]
                                .Where(x => x.LapNumber == lapTime.LapNumber && x.SessionId == lapTime.SessionId)
                                .Select(x => new GpsLight()
                                {
                                    Latitude = (int)Math.Round(x.Latitude * 1000000),
                                    Longitude = (int)Math.Round(x.Longitude * 1000000),
                                    ReceiveTime = x.ReceiveTime,
                                    InstantRefLatitude = (int)Math.Round(x.InstantRefLatitude * 1000000),
                                    InstantRefLongitude = (int)Math.Round(x.InstantRefLongitude * 1000000),
                                })
                                .ToList();

                            if (!positions.IsNullOrEmpty())
                            {
                                var g = new GpsInfo()
                                {
                                    LapId = lapTime.Id,
                                    Positions = new()
                                };
                                g.Positions.AddRange(positions);

                                geolocations.Add(g);

                                // Pairs are deduplicated because the pruning below only needs each
                                // car and lap once.
                                if (!lapNumbers.Contains((lapTime.CarId, lapTime.LapNumber)))
                                {
                                    lapNumbers.Add((lapTime.CarId, lapTime.LapNumber));
                                }
                            }
                        }
                    }

                    // The buffer is pruned only when the repository returns saved GpsInfos;
                    // otherwise the points stay buffered.
                    if (!geolocations.IsNullOrEmpty() && !_db.GpsRepo.SetGpsInfos(geolocations).IsNullOrEmpty())
                    {
                        foreach (var carId in lapNumbers.Select(x => x.CarId).Distinct())
                        {
                            // Drops every buffered point of that car whose lap number was saved,
                            // whatever its session, and keeps the rest.
                            _carGps[carId] = _carGps[carId].Where(x => !lapNumbers.Contains((carId, x.LapNumber))).ToList();
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error("ServiceDataStreamBase.SetLaptimes : " + ex.Message);
        }
    }


    /// <summary>
    /// Saves speed records and broadcasts whatever the repository reports as stored.
    /// </summary>
    protected void SetSpeedAcs(IEnumerable<SpeedAc> speedAcs)
    {
        try
        {
            if (!speedAcs.IsNullOrEmpty())
            {
                var updatedSpeedAcs = _db.SpeedAcRepo.SetSpeedAcs(speedAcs, true);

                if (!updatedSpeedAcs.IsNullOrEmpty())
                {
                    var msg = new WcfMsgSetSpeedAcs(new WcfMsgSetSpeedAcs.Arguments(Array.Empty<SpeedAc>(), Guid.Empty));
                    msg.Result = new WcfMsgSetSpeedAcs.Results(updatedSpeedAcs.ToArray(), Guid.Empty);
                    Mdl.GrpcServer.SendToAllClient(msg);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error("ServiceDataStreamBase.SetSpeedAcs : " + ex.Message);
        }
    }


    /// <summary>
    /// Buffers positive-lap points in _carGps and negative-lap points in _safetyCarGps, and drops
    /// lap 0 points from both buffers. Every received point is broadcast for live position. The
    /// safety car part then runs even when gpsList is empty, which lets the final forced flush
    /// write what is already buffered.
    /// </summary>
    protected void SetGps(Gps[] gpsList, bool forceSave = false)
    {
        try
        {
            if (!gpsList.IsNullOrEmpty())
            {
                foreach (var gps in gpsList)
                {
                    // Note: SafetyCar laptime is in negative lapNumber
                    if (gps.LapNumber > 0)
                    {
                        if (!_carGps.ContainsKey(gps.CarId))
                        {
                            _carGps.Add(gps.CarId, new() { gps });
                        }
                        else
                        {

                            _carGps[gps.CarId].Add(gps);
                        }
                    }
                    else if (gps.LapNumber < 0)
                    {
                        if (!_safetyCarGps.ContainsKey(gps.CarId))
                        {
                            _safetyCarGps.Add(gps.CarId, new() { gps });
                        }
                        else
                        {

                            _safetyCarGps[gps.CarId].Add(gps);
                        }
                    }
                }

                // Always send GPS messages to feed the clients with position.
                var msg = new WcfMsgSendGps(-1);
                msg.Result = new WcfMsgSendGps.Results(gpsList);
                Mdl.GrpcServer.SendToAllClient(msg);
            }

            // Below is for safety cars
            if (_safetyCarGps.IsNullOrEmpty())
            {
                return;
            }

            // Newest receive time across all buffered safety car points; an empty per-car list
            // counts as 0.
            var lastSafetyCarGpsReceiveTime = _safetyCarGps.Values
                  .Max(x => x.IsNullOrEmpty() ? 0 : x.Max(y => y.ReceiveTime));

            // The first save happens one interval after the first buffered point: with a baseline
            // of 1,000,000 ms, laps are written once the newest point reaches 1,180,000 ms.
            if (_safetyCarGpsLastSaveTime == 0)
            {
                _safetyCarGpsLastSaveTime = lastSafetyCarGpsReceiveTime;
            }

            if (!forceSave && (lastSafetyCarGpsReceiveTime < _safetyCarGpsLastSaveTime + SafetyCarGpsSaveInterval))
            {
                return;
            }

            List<GpsInfo> geolocations = new List<GpsInfo>();
            List<LapTime> savedLapTimes = new List<LapTime>();

            foreach (var kvpSafetyCarGps in _safetyCarGps)
            {
                var carId = kvpSafetyCarGps.Key;

                // Each session a safety car has points in produces at most one synthetic lap per
                // save.
                foreach (var group in kvpSafetyCarGps.Value.GroupBy(x => x.SessionId))
                {
                    if (!group.IsNullOrEmpty())
                    {
                        var sessionId = group.Key;
                        var receiveTime = group.Max(x => x.ReceiveTime);

                        // A lap is created only when the session has a race start received no
                        // later than the group's newest point. Race time is measured from that
                        // start: a newest point at 5,400,000 ms and a start at 1,200,000 ms give
                        // 4,200,000 ms.
                        var raceItemStart = _db.RaceItemRepo.GetRaceStartBySession(sessionId);
                        if (raceItemStart != null && raceItemStart.ReceivedTime <= receiveTime)
                        {
                            // Calculate racetime
                            var raceTime = receiveTime -
                                           raceItemStart.ReceivedTime; // On prend le ref, pas le onBoard en calcul
                            if (raceTime >= 0)
                            {
                                // The repository's last lap number for that car and session plus
                                // one, so consecutive saves number safety car laps in sequence.
                                var lapNumber = _db.TimeRepo.GetLastLapNumberFromCarAndSession(carId, sessionId) + 1;

                                var lapTimeToSave = new LapTime()
                                {
                                    CarId = carId,
                                    SessionId = sessionId,
                                    LapNumber = lapNumber,
                                    ReceivedTime = receiveTime,
                                    RaceTime = raceTime
                                };
                                // The saved lap's id links the GPS positions below to this lap.
                                var lt = _db.TimeRepo.SetLapTime(lapTimeToSave);
                                savedLapTimes.Add(lt);

                                // Same 1,000,000 scaling as SetLaptimes, applied to every point of
                                // the group.
                                var positions = group.Select(x => new GpsLight()
                                {
                                    Latitude = (int)Math.Round(x.Latitude * 1000000),
                                    Longitude = (int)Math.Round(x.Longitude * 1000000),
                                    ReceiveTime = x.ReceiveTime,
                                    InstantRefLatitude = (int)Math.Round(x.InstantRefLatitude * 1000000),
                                    InstantRefLongitude = (int)Math.Round(x.InstantRefLongitude * 1000000),
                                });

                                var g = new GpsInfo()
                                {
                                    LapId = lt.Id,
                                    Positions = new()
                                };
                                g.Positions.AddRange(positions);

                                geolocations.Add(g);
                            }
                        }
                    }
                }
            }

            // Always send the laptimes
            if (!savedLapTimes.IsNullOrEmpty())
            {
                // on envoi une fois pour nouvelle démarche (avoir lapid)
                var msg = new WcfMsgSetLapTimes(new WcfMsgSetLapTimes.Arguments(Array.Empty<LapTime>(), Guid.Empty));
                msg.Result = new WcfMsgSetLapTimes.Results(savedLapTimes.ToArray(), Guid.Empty);
                Mdl.GrpcServer.SendToAllClient(msg);

            }

            if (!geolocations.IsNullOrEmpty())
            {
                _db.GpsRepo.SetGpsInfos(geolocations);
            }
            
            // Save the recorded time and clear the safety car list here
            _safetyCarGpsLastSaveTime = lastSafetyCarGpsReceiveTime;
            // The buffer is cleared after a save even for groups that had no race start, so those
            // points are discarded, and the new baseline starts the next three-minute interval.
            _safetyCarGps.Clear();
        }
        catch (Exception ex)
        {
            Logger.Error("ServiceDataStreamBase.SetGps : " + ex.Message);
        }
    }


    /// <summary>
    /// Saves race messages and broadcasts whatever the repository reports as stored.
    /// </summary>
    protected void SetRaceMessages(IEnumerable<RaceMessage> raceMsgs)
    {
        try
        {
            if (!raceMsgs.IsNullOrEmpty())
            {
                var updatedRaceMessages = _db.RaceMsgRepo.SetRaceMessages(raceMsgs);

                if (!updatedRaceMessages.IsNullOrEmpty())
                {
                    //on envois à tous les clients 
                    var msg = new WcfMsgSetRaceMessages(new WcfMsgSetRaceMessages.Arguments(Array.Empty<RaceMessage>(), Guid.Empty));
                    msg.Result = new WcfMsgSetRaceMessages.Results(updatedRaceMessages.ToArray(), Guid.Empty);
                    Mdl.GrpcServer.SendToAllClient(msg);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error("ServiceDataStreamBase.SetRaceMessages : " + ex.Message);
        }
    }


    /// <summary>
    /// Saves race items and broadcasts them together with _canUseRaceItemUpdateRaceTime.
    /// </summary>
    protected void SetRaceItems(IEnumerable<RaceItem> raceItems)
    {
        try
        {
            if (!raceItems.IsNullOrEmpty())
            {
                //si save => avec envoi dans function 
                var updatedRaceItems = _db.RaceItemRepo.SetRaceItems(raceItems, true);

                if (!updatedRaceItems.IsNullOrEmpty())
                {
                    //on envois à tous les clients 
                    var msg = new WcfMsgSetRaceItems(new WcfMsgSetRaceItems.Arguments(Array.Empty<RaceItem>(), Guid.Empty));
                    msg.Result = new WcfMsgSetRaceItems.Results(updatedRaceItems.ToArray(), Guid.Empty, null, _canUseRaceItemUpdateRaceTime);
                    Mdl.GrpcServer.SendToAllClient(msg);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error("ServiceDataStreamBase.SetRaceItems : " + ex.Message);
        }
    }

    /// <summary>
    /// Does nothing until _fifos exists. It registers the event's drivers first, then gives each
    /// car its own drivers (matched by CarId, or an empty list) before registering the cars.
    /// Entries without a provider id are left out of both mappings.
    /// </summary>
    protected void InitializeMappingTables(long eventId)
    {
        if (_fifos is null)
        {
            return;
        }

        var driversByEvent = _db.CarDriverRepo.GetAllDriverByEvent(eventId);

        if (!driversByEvent.IsNullOrEmpty())
        {
            _fifos.AddDriverMapping(
                driversByEvent.Where(d => !string.IsNullOrEmpty(d.ProviderId)).Select(d => (d.ProviderId, d.Id)), false);
        }

        var carsByEvent = _db.CarDriverRepo.GetAllCarByEvent(eventId);

        if (!carsByEvent.IsNullOrEmpty())
        {
            foreach (var c in carsByEvent)
            {
                c.Drivers = driversByEvent?.Where(d => d.CarId == c.Id).ToList() ?? new List<Driver>();
            }

            _fifos.AddCarMapping(carsByEvent.Where(d => !string.IsNullOrEmpty(d.ProviderId)).Select(d => (d.ProviderId, d)), false);
        }
    }
}
