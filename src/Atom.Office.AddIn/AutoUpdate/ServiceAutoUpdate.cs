/*
 * Runs registered updaters for call items every ten seconds while auto update is enabled, and at
 * once when a refresh message arrives. Messages from the shared message manager switch the timer
 * on or off, shut it down when Excel closes, or trigger an immediate refresh. Each tick copies the
 * auto-update items from the call item manager, maps each item's MenuId to an updater, and queues
 * the updates as one Excel macro; the timer thread blocks until they finish or are cancelled. A
 * shared lock keeps timer-driven and refresh-driven updates from overlapping, and the timer stays
 * stopped while work runs.
 */
using ExcelDna.Integration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using NLog;
using Atom.Office.AddIn.DataManager;
using Atom.Office.AddIn.MvpMessage;
using MArg = Atom.Office.AddIn.MvpMsgArgs;

namespace Atom.Office.AddIn.AutoUpdate
{
    public class ServiceAutoUpdate : MvpMessage.IMvpMsgObject
    {
        private readonly ILogger _logger;
        private readonly MvpMsgManager _eventManager;
        private readonly CallItemManager _callItemManager;
        private System.Timers.Timer _timerAutoUpdate;
        /// <summary>
        /// 0 when no tick is running and 1 while one is; claimed with Interlocked.CompareExchange,
        /// so an overlapping Elapsed event on another pool thread returns instead of running a
        /// second batch.
        /// </summary>
        int _timerAutoUpdateSyncPoint;
        /// <summary>
        /// Timer period in milliseconds: 10000 gives one tick every 10 seconds, counted from each
        /// restart because the handler stops the timer while it works.
        /// </summary>
        private readonly int _timeInterval = 10000;
        /// <summary>
        /// Read by the timer thread, by the queued macro and by the message handler; false stops a
        /// queued batch before its next updater and keeps the timer from restarting.
        /// </summary>
        bool _autoUpdateEnabled;
        /// <summary>
        /// Held by the queued macro while it runs updaters and by RefreshCallItems, so the same
        /// updaters never run from both paths at once.
        /// </summary>
        private object _autoUpdateLock = new object();

        private IDoAutoUpdateCondition _doAutoUpdateCondition;
        /// <summary>
        /// Maps a call item's MenuId to its updater; items whose MenuId has no entry are ignored.
        /// RegisterAutoUpdateObjects replaces the whole map.
        /// </summary>
        private Dictionary<string, IAutoUpdate> _autoUpdateMapping;

        public ServiceAutoUpdate(ILogger logger, MvpMsgManager eventManager, CallItemManager callItemManager)
        {
            _logger = logger;
            _eventManager = eventManager;
            _callItemManager = callItemManager;

            _autoUpdateMapping = new Dictionary<string, IAutoUpdate>();
            // The timer is created stopped and only starts once an AutoUpdateConfigChanged message
            // enables it.
            _timerAutoUpdate = new System.Timers.Timer(_timeInterval);
            _timerAutoUpdate.Elapsed += TimerAutoUpdateElapsed;

            //call our event handler when our event fires.
            _eventManager.Subscribe("ExcelAppClosing", this, MsgPriority.Major);
            // Config changes arrive at Before priority, so within one Send of that message they
            // reach this object after Major subscribers and before Normal ones.
            _eventManager.Subscribe("AutoUpdateConfigChanged", this, MsgPriority.Before);
            _eventManager.Subscribe("RefreshCallItemsArgs", this, MsgPriority.Normal);
        }

        public void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                // Every exception from a handler is caught below and logged as a warning, so a
                // failure here never propagates back into the sender's delivery loop.
                switch (message)
                {
                    case "ExcelAppClosing":
                        {
                            // Cleared before stopping so that a tick already in progress cancels
                            // its remaining queued updates and its finally block does not restart
                            // the timer.
                            _autoUpdateEnabled = false;
                            _timerAutoUpdate?.Stop();
                            _timerAutoUpdate.Elapsed -= TimerAutoUpdateElapsed;
                            _timerAutoUpdate.Dispose();
                            _logger.Info("Auto update timer stopped.");
                            break;
                        }
                    case "AutoUpdateConfigChanged":
                        {
                            // Args of any other type leave the enabled state and the timer as they
                            // are.
                            if ( args is MArg.AutoUpdateConfigChanged autoUpdateConfig )
                            {
                                _autoUpdateEnabled = autoUpdateConfig.AutoUpdateEnabled;
                                if ( _autoUpdateEnabled )
                                {
                                    _timerAutoUpdate.Start();
                                }
                                else
                                {
                                    _timerAutoUpdate.Stop();
                                }
                            }
                            break;
                        }
                    case "RefreshCallItemsArgs":
                        {
                            if (args is MArg.RefreshCallItemsArgs callItems)
                            {
                                RefreshCallItems(callItems.CallItems);
                            }
                            break;
                        }
                    default:
                        break;
                }
                
                
            }
            catch (Exception ex)
            {
                _logger.Warn(GetType().Name + ".OnMvpMsgreceived err: " + ex.Message);
            }

        }
        //message sending method
        public void SendMvpMsg(string message, object args)
        {
            _eventManager.Send(message, args);
        }

        public void RegisterAutoUpdateObjects(Dictionary<string, IAutoUpdate> autoUpdateObjs,
                                              IDoAutoUpdateCondition doAutoUpdateCondition)
        {
            // A null map keeps both the previous map and the previous condition; otherwise the
            // condition is replaced too, and a null condition lets every tick run.
            if (autoUpdateObjs == null) return;
            _doAutoUpdateCondition = doAutoUpdateCondition;
            _autoUpdateMapping = autoUpdateObjs;
        }

        private void TimerAutoUpdateElapsed(object sender, ElapsedEventArgs e)
        {

            try
            {
                // If the the comparand and _timerAutoUpdateSyncPoint are equal, then replace the value in
                //destination with the value in exchange. --> 0
                if (0 != Interlocked.CompareExchange(ref _timerAutoUpdateSyncPoint, 1, 0)) return;
                // From here the sync point is 1, and the finally block resets it on every exit,
                // including the early returns below.
                try
                {
                    // Stopped for the whole tick so no further Elapsed fires while updates run;
                    // the finally block restarts it if auto update is still enabled.
                    _timerAutoUpdate.Stop();
                    // The lock is taken by the queued macro while it runs the updaters, not held
                    // during the wait below, so RefreshCallItems waits only while updates run.
                    {
                        // Items come back as clones, so updaters work on copies and the manager's
                        // stored items are not changed through them.
                        var callItems = _callItemManager.GetAllItemWithAutoUpdate();
                        // No items, or a condition that returns false, ends the tick here; the
                        // finally block still resets the sync point and restarts the timer if
                        // enabled.
                        if (callItems == null || callItems.Count() == 0) return;
                        if (_doAutoUpdateCondition != null)
                        {
                            if (!_doAutoUpdateCondition.CanDoAutoUpdate()) return;
                        }

                        _logger.Info("starting auto update !");
                        // Tasks are only created here, not started; each captures one cloned item
                        // and its updater, and none runs until the macro runs it synchronously.
                        var waitingTasks = new List<Task>();
                        foreach (var item in callItems)
                        {
                            if (_autoUpdateMapping.TryGetValue(item.MenuId, out var autoUpdateObject) )
                            {
                                waitingTasks.Add(new Task(()=>
                                {
                                    autoUpdateObject?.DoUpdate(item);
                                }));
                            }
                        }

                        CancellationTokenSource cancelTokenSource = new CancellationTokenSource();
                        // The updates run later inside an Excel macro context rather than on this
                        // timer thread, which only waits for them below.
                        ExcelAsyncUtil.QueueAsMacro(delegate {
                            lock (_autoUpdateLock)
                            {
                                foreach (var task in waitingTasks)
                                {
                                    // Checked before each task, so disabling mid-batch stops after
                                    // the current updater; with three tasks and a disable during
                                    // the first, the other two never start and the wait below is
                                    // cancelled.
                                    if (_autoUpdateEnabled)
                                    {
                                        task.RunSynchronously();
                                    }
                                    else
                                    {
                                        _logger.Info("Auto update disabled.");
                                        // Unblocks Task.WaitAll below, which is otherwise waiting
                                        // on tasks that will not be run.
                                        cancelTokenSource.Cancel();
                                        return;
                                    }
                                }
                            }
                        });

                        try
                        {
                            // Any exception from the wait, whether from the cancel above or from
                            // an updater that threw, is caught here so the finally block still
                            // runs.
                            Task.WaitAll(waitingTasks.ToArray(), cancelTokenSource.Token);
                        }
                        catch (Exception)
                        {
                            _logger.Info("Auto update cancelled!");
                        }
                        _logger.Info("End auto update.");
                    }
                }
                finally
                {
                    _logger.Info("auto update finally.");
                    // Reset before restarting the timer so the next Elapsed event can claim the
                    // sync point.
                    _timerAutoUpdateSyncPoint = 0;
                    if (_autoUpdateEnabled)
                    {
                        _timerAutoUpdate.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                //Handle the exception here
                _logger.Warn(GetType().Name + ".TimerAutoUpdateElapsed err: " + ex.Message);
            }
        }

        private void RefreshCallItems(IEnumerable<CallItem> callItems)
        {
            try
            {
                // A null or empty list skips the updates, but the finally block still restarts the
                // timer if auto update is enabled.
                if (callItems == null || callItems.Count() == 0) return;
                _timerAutoUpdate?.Stop();
                // Waits while a queued timer macro holds the lock; unlike the timer path, these
                // updaters run on whatever thread sent the message.
                lock (_autoUpdateLock)
                {
                    foreach (var item in callItems)
                    {
                        // Null updaters in the map are skipped; an updater that throws ends the
                        // loop, so the remaining items are not updated.
                        if (_autoUpdateMapping.TryGetValue(item.MenuId, out var autoupdate) && autoupdate != null)
                        {
                            autoupdate.DoUpdate(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Warn(GetType().Name + ".RefreshCallItems err: " + ex.Message);
            }
            finally
            {
                if (_autoUpdateEnabled)
                {
                    _timerAutoUpdate.Start();
                }
            }
        }

    }
}
