/*
 * Keeps per-car and overall race calculations in step with incoming timing data, and relays
 * extrapolated laps between this client and the server. MVP messages arrive in OnMvpMsgreceived.
 * Session or context changes either stop the background work or rerun every engine synchronously
 * in StartCalculations. Lap, inter-time, speed and extrapolation messages only queue car ids. A
 * background loop takes those ids from the shared BlockingCollection, recalculates each car, and
 * runs the overall engine at most about every 450 ms. StartCalculations must recreate the queue
 * and task after each interruption, because a completed collection accepts no new ids.
 */
using System;
using static LorroRix.Client.ModelMetier.Service.ServiceMsg;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Atom.Core;
using Atom.Mvp;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ModelMetier.CalculationEngine;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Calculation;
using LorroRix.ObjectData.Helpers;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;


namespace LorroRix.Client.ModelMetier.Service
{
    public class ServiceCalculation : Service<LorroRixClientModel>, IServiceCalculation, IDisposable
    {
        /// <summary>
        /// Set once by Dispose(bool) so that a second Dispose call does nothing.
        /// </summary>
        private bool             _disposed = false;
        /// <summary>
        /// Only StartCalculations takes this lock, so two full recalculations never interleave. The
        /// message handlers that merely enqueue ids do not take it.
        /// </summary>
        private object           _syncLock = new object();


        #region Propriétés publiques

        /// <summary>
        /// Gestionnaire des résultats de calcul par voiture.
        /// </summary>
        public ICalculationResultManager CalculResultByCarManager
        {
            get { return Mdl.CalculByCarResultManager; }
        }

        /// <summary>
        /// Gestionnaire du résultat de calcul globale.
        /// </summary>
        public ICalculationOverallResultManager<CalculationResult> CalculResultOverallManager
        {
            get { return Mdl.CalculationOverallResultManager; }
        }

        /// <summary>
        /// Manager holding extrapolated laps per car. SetExtrapolatedLaps writes to it, and the
        /// delete paths clear it.
        /// </summary>
        public ILapExtrapolatedManager LapExtrapolatedManager
        {
            get { return Mdl.LapExtrapolatedManager; }
        }

        #endregion




        #region Constructeurs

        /// <summary>
        /// Constructeur.
        /// </summary>
        public ServiceCalculation()
        {
            // Creates the id queue and starts the background loop before any subscribed message
            // can try to enqueue a car id.
            InitTaskLapCalculation();
            
            SubscribeMvpMsg(MsgSrvContextSelectorSessionContextChanged,                     MsgPriority.Normal);
            SubscribeMvpMsg(MsgSrvTimesGroupedTimesChanged,                                 MsgPriority.Normal);
            SubscribeMvpMsg(MsgSrvTimesGroupedInterTimesChanged,                            MsgPriority.Normal);
            SubscribeMvpMsg(MsgInterTimesReceived,                                          MsgPriority.Normal);
            SubscribeMvpMsg(MsgSrvTimesSpeedAcChanged,                                      MsgPriority.Normal);
            SubscribeMvpMsg(MsgSrvContextSelectorContextChanged,                            MsgPriority.Normal);
            SubscribeMvpMsg(MsgSrvContextSelectorSessionResetToDefaultWithNoClientNotify,   MsgPriority.Normal);
            SubscribeMvpMsg(MsgSrvContextSelectorSessionContextLapDeleted,                  MsgPriority.Normal);
            SubscribeMvpMsg(MsgCalculPerformAskWhenSessionIsReset,                          MsgPriority.Normal);
            
            // The messages below are subscribed with MsgPriority.After. The five above them use
            // Normal.
            SubscribeMvpMsg(MsgCalculResultByCarManagerResultReceived,      MsgPriority.After);
            SubscribeMvpMsg(MsgCalculValidLapTimeReceived,                  MsgPriority.After);
            SubscribeMvpMsg(MsgAskCalculateFourTyreWearBlueAndRed,          MsgPriority.After);
            SubscribeMvpMsg(MsgCalculTyrePressOverAllReceived,              MsgPriority.After);
            SubscribeMvpMsg(MsgSendExtrapolationToAll,                      MsgPriority.After);
        }
        #endregion



        #region Méthodes publiques

        /// <summary>
        /// Dispatches each subscribed message to an interrupt, a full recalculation or an enqueue
        /// of car ids. Any exception, including one rethrown by StartCalculations, is logged as a
        /// warning and not propagated.
        /// </summary>
        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                switch (message)
                {
                    // arrêt des calculs en cours et remise à zéro des résultats par voiture
                    case MsgCalculResultByCarManagerResultReceived:
                    {
                        // Interrupting completes the queue. Per-car work then stays stopped until
                        // a later StartCalculations builds a new queue and task.
                        InturruptRunningTaskAndWaitCompleted();
                        CalculResultByCarManager.Clear();
                        break;
                    }

                    // recalcul complet avec les tours pour l'extrapolation
                    case MsgSrvContextSelectorSessionContextChanged:
                    case MsgCalculValidLapTimeReceived:
                    case MsgAskCalculateFourTyreWearBlueAndRed:
                    case MsgCalculTyrePressOverAllReceived:
                    {
                        StartCalculations(true);
                        break;
                    }

                    // recalcul complet, extrapolation seulement hors live en tant qu'admin
                    case MsgSrvContextSelectorSessionResetToDefaultWithNoClientNotify:
                    case MsgSrvContextSelectorSessionContextLapDeleted:
                    {
                        // Extrapolation engines run only when the race is not live and the current
                        // user is an admin. Every other user gets the lap and overall engines
                        // alone.
                        bool forExtrapolation = !Mdl.SrvRaceTime.RaceTimeViewModel.IsLive && Mdl.CurrentUserLevelPriority == MvpUserLevel.Admin;
                        StartCalculations(forExtrapolation);
                        break;
                    }

                    // arrêt des calculs en cours
                    case MsgSrvContextSelectorContextChanged:
                    {
                        // Only stops the loop and drains pending ids. Results are left as they
                        // are, and ids arriving afterwards are skipped until StartCalculations
                        // runs.
                        InturruptRunningTaskAndWaitCompleted();
                        break;
                    }

                    // réception des temps tour (recalcul des consos, usures, ecarts, allures)
                    case MsgSrvTimesGroupedTimesChanged:
                    {
                        var p = args as WcfMsgSetLapTimes.Results;
                        // A missing payload or an empty lap list leaves the queue untouched.
                        if (p == null || EnumerableTools.IsNullOrEmpty(p.LapTimes))
                            return;

                        AddCarIdToCalculationTaskList(p.LapTimes.Select(lapTime => lapTime.CarId));
                        break;
                    }
                    
                    // réception des temps inters (recalcul des ecarts, allures)
                    case MsgSrvTimesGroupedInterTimesChanged:
                    case MsgInterTimesReceived:
                    {
                        var p = args as WcfMsgSetInterTimes.Results;
                        if (p == null || EnumerableTools.IsNullOrEmpty(p.InterTimes))
                            return;

                        AddCarIdToCalculationTaskList(p.InterTimes.Select(interTime => interTime.CarId));
                        break;
                    }

                    // réception des vitesse au points d'acquisition (recalcul des consos, allures)
                    case MsgSrvTimesSpeedAcChanged:
                    {
                        var p = args as WcfMsgSetSpeedAcs.Results;
                        // Unlike the lap and inter-time cases, only a null SpeedAcs list is
                        // rejected here. An empty one simply enqueues nothing.
                        if (p == null || p.SpeedAcs == null)
                            return;

                        AddCarIdToCalculationTaskList(p.SpeedAcs.Select(speedAc => speedAc.CarId));
                        break;
                    }

                    // réception abonnement extrapolation
                    case MsgSendExtrapolationToAll:
                    {
                        var p = args as WcfMsgSendExtrapolationToAll.Results;
                        if (p == null)
                            return;

                        // Both server broadcasts and the local message sent by
                        // DeleteExtrapolatedLapsInternal land here, so the affected car is
                        // recalculated either way.
                        AddCarIdToCalculationTaskList(new long[] { p.CarId });
                        break;
                    }

                    // Permet d'envoyer un message pour recalculer
                    case MsgCalculPerformAskWhenSessionIsReset:
                    {
                        // The payload must be exactly a List<long> of car ids. Any other type is
                        // ignored.
                        var p = args as List<long>;
                        if (p == null)
                            return;

                        AddCarIdToCalculationTaskList(p);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Warn(GetType().Name + " OnMvpMsgreceived : " + e.Message);
            }
        }

        /// <summary>
        /// Ids of zero or below are dropped. Null laps with clearAllBeforeAdd true tell the server
        /// to clear the car's extrapolated laps, which is how DeleteExtrapolatedLapsInternal uses
        /// it. InstanceID identifies this client in the message.
        /// </summary>
        public void AskSendExtrapolationToAll(long carId, IEnumerable<LapExtrapolated> exLaps, bool clearAllBeforeAdd)
        {
            try
            {
                if (carId <= 0)
                    return;

                Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgSendExtrapolationToAll(new WcfMsgSendExtrapolationToAll.Arguments(carId, exLaps, Mdl.InstanceID, clearAllBeforeAdd)));
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(e);
            }

        }

        public void AskGetExtrapolatedLaps(long sessionId)
        {
            try
            {
                // Without the Extrapolation license permission, no request is sent.
                if (!LicenseInformation.Instance.GetPermission(LorroRixPermissions.Extrapolation))
                    return;

                // Admins do not fetch extrapolated laps from the server, and session ids of zero
                // or below are ignored.
                if (Mdl.CurrentUserLevelPriority == MvpUserLevel.Admin || sessionId <= 0)
                    return;

                Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgGetExtrapolatedLaps(new WcfMsgGetExtrapolatedLaps.Arguments(sessionId)));
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(e);
            }
        }

        public void AskClearAllExtrapolatedLaps()
        {
            try
            {
                // Only admins may ask the server to clear every extrapolated lap.
                if (Mdl.CurrentUserLevelPriority != MvpUserLevel.Admin)
                    return;

                Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgClearAllExtrapolatedLaps());
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(e);
            }
        }

        // Save dans la database les tours extrapolés à partir d'ici.
        public IEnumerable<LapExtrapolated> SetExtrapolatedLaps(long carId, IEnumerable<LapExtrapolated> extrapolatedLaps)
        {
            // An empty list is returned without touching the manager when the car id is invalid or
            // no laps were given.
            List<LapExtrapolated> ret_LapExtrapolatedList = new List<LapExtrapolated>();
            if (carId <= 0 || extrapolatedLaps.IsNullOrEmpty())
                return ret_LapExtrapolatedList;
            
            long currentSessionId = Mdl.SrvContextSelector.CurrentSessionId;

            int lastRealLapNb = Mdl.SrvTimes.GetLastRealLapNumber(carId, currentSessionId, true);

            foreach (LapExtrapolated ex_lap in extrapolatedLaps)
            {
                // Keeps only laps of the current session that come after the last real lap. With
                // last real lap 12 and incoming laps 11 to 15, only laps 13, 14 and 15 are stored
                // and returned.
                if (ex_lap.SessionId != currentSessionId || ex_lap.LapNumber <= lastRealLapNb)
                    continue;

                ret_LapExtrapolatedList.Add(ex_lap);
            }

            // The manager receives the filtered list, and the same list is returned so callers see
            // what was actually kept.
            Mdl.LapExtrapolatedManager.SetExtrapolatedLaps(carId, ret_LapExtrapolatedList);

            return ret_LapExtrapolatedList;
        }

        public void DeleteExtrapolatedLaps(long carId)
        {
            // This method must be kept ik case we want to delete all at once.
            try
            {
                // A positive id deletes one car. Zero or a negative id deletes for every car the
                // manager currently holds extrapolated laps for.
                if (carId > 0)
                {
                    DeleteExtrapolatedLapsInternal(carId);
                }
                else
                {
                    foreach (long id in Mdl.LapExtrapolatedManager.GetAllExtrapolatedCars())
                        DeleteExtrapolatedLapsInternal(id);
                }
            }
            catch (Exception e)
            {
                Logger.Warn(GetType().Name + " DeleteExtrapolatedLaps : " + e.Message);
            }
        }

        /// <summary>
        /// Chooses between asking the server to broadcast the clear and clearing locally.
        /// </summary>
        public void DeleteExtrapolatedLapsInternal(long carId)
        {
            // En tant que admin on as premier.
            if (Mdl.SrvRaceTime.RaceTimeViewModel.IsLive && Mdl.CurrentUserLevelPriority == MvpUserLevel.Admin)
            {
                // A live admin session sends the clear through the server with null laps and
                // clearAllBeforeAdd set, leaving the server to broadcast it.
                Mdl.SrvCalcul.AskSendExtrapolationToAll(carId, null, true);
            }
            else
            {
                Mdl.SrvCalcul.LapExtrapolatedManager.DeleteExtrapolatedLaps(carId);
                // Otherwise the local deletion is announced with a locally built result message,
                // which also makes OnMvpMsgreceived enqueue this car for recalculation.
                Mdl.SendMvpMsg(MsgSendExtrapolationToAll, new WcfMsgSendExtrapolationToAll.Results(carId, null, Mdl.InstanceID, true));
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                if (_invalidateLapsTask != null)
                {
                    // Only a task in a final state is disposed, because Task.Dispose throws on a
                    // task that is still running. A running task is just dropped.
                    if (_invalidateLapsTask.Status == TaskStatus.RanToCompletion ||
                        _invalidateLapsTask.Status == TaskStatus.Faulted ||
                        _invalidateLapsTask.Status == TaskStatus.Canceled)
                    {
                        _invalidateLapsTask.Dispose();
                    }
                    _invalidateLapsTask = null;
                }

                // Disposing the queue after the task reference is cleared. Null is stored so that
                // later calls skip it.
                _lapComputedIdsQueue?.Dispose();
                _lapComputedIdsQueue = null;
            }

            _disposed = true;
        }
        
        #endregion Methodes publiques

        #region Méthodes internes

        /// <summary>
        /// Ajoute d'une voiture dans la liste de recalcul tout en faisant des tests de viabilité.
        /// </summary>
        private void AddCarIdToCalculationTaskList(IEnumerable<long> carIdList)
        {
            try
            {
                foreach (long carId in carIdList)
                {
                    // Ids are skipped once adding has been completed by an interrupt. Contains
                    // scans the current items, so a car already waiting is not queued twice; a car
                    // being processed can still be re-added.
                    if (_lapComputedIdsQueue.IsCompleted || _lapComputedIdsQueue.Contains(carId))
                        continue;

                    // TryAdd is used so that an add racing with CompleteAdding can still fail, in
                    // which case the catch below logs it.
                    _lapComputedIdsQueue.TryAdd(carId);
                }
            }
            catch (Exception e)
            {
                Logger.Warn(GetType().Name + " AddCarIdToCalculationTaskList : " + e.Message);
            }
        }

        /// <summary>
        /// Lance les recalculs individuels voiture et global puis lance le recalcul global.
        /// </summary>
        /// <param name="resetResultBefore"></param>
        private void StartCalculations(bool resetResultBefore)
        {
            try
            {
                // The whole sequence of interrupt, clear, recalculate everything, publish and
                // restart the loop runs under one lock.
                lock (_syncLock)
                {
                    InturruptRunningTaskAndWaitCompleted();
                    CalculResultByCarManager.Clear();

                    // Calcul voiture par voiture.
                    foreach (var car in Mdl.CarManager.GetAllCarsByEvent(Mdl.SrvContextSelector.CurrentEventId, false))
                    {
                        // Each car of the current event gets a lap engine with the second flag
                        // false. The background loop uses true for that flag.
                        CalculationEngineFactory.CreateCalculationEngineLap(Mdl, car.Id, true, false).StartCalculation();

                        // Despite its name, this flag only decides whether the completed-laps
                        // extrapolation engine also runs for each car.
                        if (resetResultBefore)
                            CalculationEngineFactory.CreateCompletedLapsForExtrapolationCalculationEngine(Mdl, car.Id).StartCalculation();
                    }

                    // Calcul global
                    CalculationEngineFactory.CreateCalculationEngineOverAll(Mdl, true, false).StartCalculation();

                    // When no overall result exists, a placeholder with CarId set to long.MinValue
                    // is sent, so receivers always get a result flagged as a full restart.
                    SendMvpMsg(MsgServiceCalculCalculationResultsOverAllChanged, new CalculationResultArgs(Mdl.CalculationOverallResultManager.GetOverallCalculationResult() ??
                                                                                                           new CalculationResult { CarId = long.MinValue }, isRestartAllResult: true) { IsOverallResult = true });

                    // A new queue and task replace the ones completed by the interrupt above. The
                    // old task has exited or been waited on for up to 2 s.
                    InitTaskLapCalculation();
                }
            }
            catch (Exception e)
            {
                Logger.Error(GetType().Name + " StartCalculations : " + e.Message);
                // Logged as an error and rethrown, so message-triggered runs end in
                // OnMvpMsgreceived's warning log.
                throw;
            }
        }

        private void InturruptRunningTaskAndWaitCompleted()
        {
            try
            {
                // Completing first blocks new adds. Once the remaining items are drained,
                // IsCompleted becomes true and the background loop exits.
                _lapComputedIdsQueue.CompleteAdding();

                // The count is read once. If the loop takes an item at the same moment, Take on
                // the completed, empty queue throws, and the empty catch absorbs it.
                for (int i = _lapComputedIdsQueue.Count, j = 0; j < i; j++)
                {
                    _lapComputedIdsQueue.Take();
                }

                _lapComputedIdsQueue.CompleteAdding();

                // Waits at most 2000 ms for the loop to finish its current car. A longer run is
                // not awaited.
                _invalidateLapsTask?.Wait(2000);
            }
            catch (Exception) { }
        }

        #endregion

        #region Recalcul par voiture

        /// <summary>
        /// Shared between the message handlers that add ids and the background loop that takes
        /// them. StartCalculations replaces it.
        /// </summary>
        BlockingCollection<long> _lapComputedIdsQueue;
        Task                     _invalidateLapsTask;
        
        private void InitTaskLapCalculation()
        {
            _lapComputedIdsQueue = new BlockingCollection<long>();
            // Task.Run with an async delegate, so the stored task completes only when the loop
            // exits.
            _invalidateLapsTask = Task.Run(InvalidateLapsTask);
        }

        /// <summary>
        /// Tâche qui recalcul les tours des voitures.
        /// </summary>
        private async Task InvalidateLapsTask()
        {
            // Time of day of the last overall run, used to space overall calculations.
            TimeSpan   refTimeOfDay      = DateTime.UtcNow.TimeOfDay;
            const int  waitMsBetweenLoop = 100;
            const int  waitMsEveryCar    = 450;
            const int  maxAskByLoop      = 150;
            // Held in a local so that this loop keeps draining and exiting on its own queue even
            // after InitTaskLapCalculation replaces the field.
            BlockingCollection<long> queue = _lapComputedIdsQueue;

            try
            {
                bool needOverall = false;

                do
                {
                    long carId = 0;
                    if (queue.Count > 0)
                    {
                        // Waits up to 150 ms for an item, because the interrupt can drain the
                        // queue between the Count check and the take.
                        if (queue.TryTake(out carId, maxAskByLoop))
                        {
                            // Each dequeued car runs its lap engine with both flags true, then its
                            // extrapolation engine, and is marked as needing an overall pass.
                            CalculationEngineFactory.CreateCalculationEngineLap(Mdl, carId, true, true).StartCalculation();
                            CalculationEngineFactory.CreateCompletedLapsForExtrapolationCalculationEngine(Mdl, carId).StartCalculation();
                            needOverall = true;

                            // Math.Abs covers the wrap at midnight. For example, ref 23:59:59.900
                            // and now 00:00:00.100 give about −86,399,800 ms, whose absolute value
                            // passes 450, so the overall pass still runs.
                            if (Math.Abs((DateTime.UtcNow.TimeOfDay - refTimeOfDay).TotalMilliseconds) >= waitMsEveryCar)
                            {
                                // Calcul global
                                CalculationEngineFactory.CreateCalculationEngineOverAll(Mdl, true, true).StartCalculation();

                                refTimeOfDay = DateTime.UtcNow.TimeOfDay;
                                needOverall = false;
                            }
                        }
                    }
                    else
                    {
                        // When the queue is empty, a pending overall pass runs once 450 ms have
                        // gone by since the last one. Without this, the last cars of a burst would
                        // never reach the overall result.
                        if (needOverall)
                        {
                            if (Math.Abs((DateTime.UtcNow.TimeOfDay - refTimeOfDay).TotalMilliseconds) >= waitMsEveryCar)
                            {
                                // Calcul global
                                CalculationEngineFactory.CreateCalculationEngineOverAll(Mdl, true, true).StartCalculation();

                                refTimeOfDay = DateTime.UtcNow.TimeOfDay;
                                needOverall = false;
                            }
                        }

                        // Idles 100 ms between polls of an empty queue. The loop ends when the
                        // queue is completed and empty, and any exception ends the task silently.
                        await Task.Delay(TimeSpan.FromMilliseconds(waitMsBetweenLoop));
                    }
                }
                while (!queue.IsCompleted);
            }
            catch (Exception) {}
        }
            
        #endregion
    }
}
