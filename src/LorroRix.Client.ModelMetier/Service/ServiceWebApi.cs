/*
 * Tracks, for each web API client, when it last fetched car and lap data, and compares that with
 * when those data last changed here, so callers can tell whether a client needs a fresh reply.
 * Change times per car come in through subscribed messages: a set of cars stamps car times, and a
 * calculation result stamps lap times. Client call times are recorded by SetLastCallGetCars and
 * SetLastCallGetLaps, and the two HasChanged methods compare the two sets of times. Both
 * dictionaries share one lock. Another message clears both of them, and a further one stops the
 * web API server.
 */
#nullable enable 

using Atom.Core;
using Atom.Mvp;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.WebApi;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;
using System.Collections.Generic;

namespace LorroRix.Client.ModelMetier.Service
{
    public class ServiceWebApi
        : Atom.Mvp.Service<LorroRixClientModel>
        , IServiceWebApi
    {
        /// <summary>
        /// Maps each client id to a monitor keyed by car id. The monitor holds the times at which
        /// that client last fetched car data and lap data for each car.
        /// </summary>
        private Dictionary<string, WebApiClientMonitor> _clientMonitor;
        /// <summary>
        /// Maps each car id to the times its car data or lap data last changed. Each time is
        /// stamped with DateTime.UtcNow when a message arrives, not taken from the payload.
        /// </summary>
        private Dictionary<long, LastUpdateInfoByCar> _carUpdates;
        /// <summary>
        /// Guards both dictionaries. Every read and write of them in this class happens inside this
        /// lock.
        /// </summary>
        private object _locker = new();

        /// <summary>
        /// The dictionaries are created before the config check, so the query methods still work
        /// when the web API is disabled. In that case nothing is subscribed and _carUpdates stays
        /// empty. CarDataHasChangedFromLastCall then returns false for any client already in the
        /// monitor.
        /// </summary>
        public ServiceWebApi()
        {
            _clientMonitor = new Dictionary<string, WebApiClientMonitor>();
            _carUpdates = new Dictionary<long, LastUpdateInfoByCar>();

            if (!Mdl.ConfigMng.WebApiEnabled)
            {
                return;
            }
            SubscribeMvpMsg(TextLookup.jm(1470142178));
            SubscribeMvpMsg(TextLookup.jm(1470143876));
            SubscribeMvpMsg(TextLookup.jm(1470143154));
            SubscribeMvpMsg(TextLookup.jm(1470138543), MsgPriority.Normal);
        }

        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                // Each incoming message is matched against the same lookup values used when
                // subscribing. Any exception is logged as a warning and not rethrown.
                if (message == TextLookup.jm(1470138543))
                {
                    Mdl.StopWebApiServer();
                }
                else if (message == TextLookup.jm(1470142178))
                {
                    lock (_locker)
                    {
                        // Once both maps are cleared, every client is unknown again, so both
                        // change queries return true for it until it calls again.
                        _clientMonitor.Clear();
                        _carUpdates.Clear();
                    }
                }
                else if (message == TextLookup.jm(1470143876))
                {
                    lock (_locker)
                    {
                        // Payloads of another type, or with null Cars, are ignored. Returning here
                        // still releases the lock.
                        if (!(args is WcfMsgSetCars.Results results) || results.Cars == null) return;

                        UpdateLastUpdateInfoByCar(results.Cars);
                    }
                }
                else if (message == TextLookup.jm(1470143154))
                {
                    lock (_locker)
                    {
                        // A payload that is not a calculation result, or has a null Result,
                        // changes nothing.
                        if (!(args is CalculationResultArgs results2) || results2.Result == null) return;

                        UpdateLastUpdateInfoByCar(results2);
                    }
                }
            }
            catch (Exception exception)
            {
                Mdl.Logger.Warn(exception);
            }
        }

        public void SetLastCallGetCars(string clientId, IEnumerable<long> carIds, DateTime lastCallDateUtc)
        {
            try
            {
                // With null or empty carIds nothing is recorded, and an unknown client keeps being
                // reported as changed.
                if (carIds.IsNullOrEmpty()) return;

                lock (_locker)
                {
                    // Creates the client's monitor and the car entry on first use, then stamps the
                    // car call time. A duplicate id only rewrites the same value.
                    foreach (var carId in carIds)
                    {
                        if (!_clientMonitor.ContainsKey(clientId))
                        {
                            _clientMonitor[clientId] = new WebApiClientMonitor();
                        }
                        if (!_clientMonitor[clientId].ContainsKey(carId))
                        {
                            _clientMonitor[clientId].Add(carId, new LastUpdateInfoByCar { CarId = carId });
                        }
                        _clientMonitor[clientId][carId].LastUpdateCarDateUtc = lastCallDateUtc;
                    }
                }
            }
            catch (Exception exception)
            {
                Mdl.Logger.Warn(exception);
            }
        }

        public void SetLastCallGetLaps(string clientId, long carId, DateTime lastCallDateUtc)
        {
            try
            {
                lock (_locker)
                {
                    if (!_clientMonitor.ContainsKey(clientId))
                    {
                        _clientMonitor[clientId] = new WebApiClientMonitor();
                    }
                    if (!_clientMonitor[clientId].ContainsKey(carId))
                    {
                        _clientMonitor[clientId].Add(carId, new LastUpdateInfoByCar { CarId = carId });
                    }
                    // Only the lap time is set here, so a car first seen through this call keeps a
                    // default car time.
                    _clientMonitor[clientId][carId].LastUpdateLapDateUtc = lastCallDateUtc;
                }
            }
            catch (Exception exception)
            {
                Mdl.Logger.Warn(exception);
            }
        }

        /// <summary>
        /// Returns true when the client is unknown, or when any car in _carUpdates is missing from
        /// the client's monitor, has no recorded car call time, or changed after that call.
        /// Example: car 7 changes at 10:00:05 and the client's last call was at 10:00:00, so the
        /// result is true. A call at exactly 10:00:05 counts as up to date. An empty clientId or an
        /// exception gives false.
        /// </summary>
        public bool CarDataHasChangedFromLastCall(string clientId)
        {
            if (String.IsNullOrEmpty(clientId)) return false;

            try
            {
                lock (_locker)
                {
                    WebApiClientMonitor? monitor = null;
                    if (!_clientMonitor.TryGetValue(clientId, out monitor))
                    {
                        return true;
                    }
                    // Stops at the first car that needs a refresh. Cars the client tracks that are
                    // absent from _carUpdates never affect the result.
                    foreach (var carId in _carUpdates.Keys)
                    {
                        LastUpdateInfoByCar? value = null;
                        if (!monitor.TryGetValue(carId, out value))
                        {
                            return true;
                        }
                        if (value.LastUpdateCarDateUtc != default && _carUpdates[carId].LastUpdateCarDateUtc <= value.LastUpdateCarDateUtc)
                        {
                            continue;
                        }
                        return true;
                    }

                    return false;
                }
            }
            catch (Exception exception)
            {
                Mdl.Logger.Warn(exception);
                return false;
            }
        }

        public bool LapDataHasChangedFromLastCall(string clientId, long carId)
        {
            if (String.IsNullOrEmpty(clientId)) return false;
            try
            {
                lock (_locker)
                {
                    WebApiClientMonitor? monitor = null;
                    if (!_clientMonitor.TryGetValue(clientId, out monitor))
                    {
                        return true;
                    }
                    LastUpdateInfoByCar? updateInfo = null;
                    // A car with no recorded change at all reports no change, even if the client
                    // never asked for it.
                    if (!_carUpdates.TryGetValue(carId, out updateInfo))
                    {
                        return false;
                    }
                    LastUpdateInfoByCar? value = null;
                    if (!monitor.TryGetValue(carId, out value))
                    {
                        return true;
                    }

                    // A client that only fetched cars has a default lap time, so this falls
                    // through to true.
                    if (value.LastUpdateLapDateUtc != default && updateInfo.LastUpdateLapDateUtc <= value.LastUpdateLapDateUtc)
                    {
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception exception)
            {
                Mdl.Logger.Warn(exception);
                return false;
            }
        }

        /// <summary>
        /// Empties the client's car entries but keeps the client itself. Afterwards both queries
        /// report a change for any car present in _carUpdates. An unknown client is left alone.
        /// </summary>
        public void ResetClientMonitoring(string clientId)
        {
            try
            {
                lock (_locker)
                {
                    WebApiClientMonitor? monitor = null;
                    if (_clientMonitor.TryGetValue(clientId, out monitor))
                    {
                        monitor?.Clear();
                    }
                }
            }
            catch (Exception exception)
            {
                Mdl.Logger.Warn(exception);
            }
        }

        /// <summary>
        /// Runs only under _locker from the message handler. It stamps the car change time of each
        /// car in the message.
        /// </summary>
        private void UpdateLastUpdateInfoByCar(IEnumerable<Car> cars)
        {
            if (cars.IsNullOrEmpty()) return;

            foreach (var car in cars)
            {
                if (!_carUpdates.ContainsKey(car.Id))
                {
                    _carUpdates[car.Id] = new LastUpdateInfoByCar { CarId = car.Id };
                }
                _carUpdates[car.Id].LastUpdateCarDateUtc = DateTime.UtcNow;
            }
        }

        private void UpdateLastUpdateInfoByCar(CalculationResultArgs resultArgs)
        {
            if (resultArgs?.Result == null) return;

            // An overall result that restarts all results marks lap data changed for every car of
            // the current event. Any other result marks only its own car. The car list is fetched
            // while the lock is held.
            if (resultArgs.IsOverallResult &&
                resultArgs.IsRestartAllResult)
            {
                var cars = Mdl.SrvCarDriver.GetAllCars(Mdl.SrvContextSelector.CurrentEventId, false);
                if (cars.IsNullOrEmpty()) return;

                foreach (var car in cars)
                {
                    if (!_carUpdates.ContainsKey(car.Id))
                    {
                        _carUpdates[car.Id] = new LastUpdateInfoByCar { CarId = car.Id };
                    }
                    _carUpdates[car.Id].LastUpdateLapDateUtc = DateTime.UtcNow;
                }
            }
            else
            {
                if (!_carUpdates.ContainsKey(resultArgs.Result.CarId))
                {
                    _carUpdates[resultArgs.Result.CarId] = new LastUpdateInfoByCar { CarId = resultArgs.Result.CarId };
                }
                _carUpdates[resultArgs.Result.CarId].LastUpdateLapDateUtc = DateTime.UtcNow;
            }
        }
    }
}
