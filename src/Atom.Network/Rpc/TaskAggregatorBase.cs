/*
 * Batches delayed server tasks and runs them on a timer. AddDelayedTask queues a task under a
 * lock, either merging it into queued tasks of the same type or dropping it as a duplicate, and it
 * creates and starts the timer on first use. On each tick the queue is copied and cleared under
 * the same lock, ordered by priority and handed to the subclass's ExecuteSubTaskAsync with the
 * server's ClientInfo. Dispose nulls the queue, which turns later adds into no-ops.
 */
using Atom.Core;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Atom.Network.Rpc
{
   
    public abstract class TaskAggregatorBase : IDisposable
    {
        protected Timer _executeDelayedTaskTimer;        
        protected ClientInfo _serverClientInfo;
        /// <summary>
        /// Holds a logger that discards output until the constructor assigns the class logger.
        /// </summary>
        protected Logger _logger = LogManager.CreateNullLogger();

        private readonly object _syncLock = new object();

        /// <summary>
        /// When true, AddDelayedTask ignores new tasks, but tasks already queued still run.
        /// </summary>
        public bool DisableAddDelayedTask { get; set; }

        private bool _disposed;
        private readonly int _timerInterval;
        private IClientRequestTask _monitorTask;
        /// <summary>
        /// The monitor task is attached by AddDelayedTask to each later task that has none yet;
        /// tasks already queued are not changed.
        /// </summary>
        public void SetMonitorTask(IClientRequestTask monitorTask)
        {
             _monitorTask = monitorTask;
        }
        /// <summary>
        /// Guarded by _syncLock; null after Dispose.
        /// </summary>
        protected List<IClientRequestTask> _delayedTasks = new ();     

        public TaskAggregatorBase(int timerInterval)
        {
            _logger = LogManager.GetCurrentClassLogger();
            _timerInterval = timerInterval;
        }

        public virtual void AddDelayedTask(IClientRequestTask task)
        {
            if (task == null || DisableAddDelayedTask)
                return;
            try
            {
                lock (_syncLock)
                {
                    if (_delayedTasks == null) return;
                    if (task.HasMonitorTask == false && _monitorTask != null)
                        task.AddMonitorTask(_monitorTask);

                    // The new task is compared only with queued tasks of the same runtime type
                    // that also aggregate. It is queued when there are none or when
                    // AggregateArguments returns false; a true result means it was folded into the
                    // queued ones and is not queued.
                    if (task.DelayedTaskWithArgumentsAggregation)
                    {
                        var tasksComputeByArgs = _delayedTasks.Where(t => t.GetType() == task.GetType() && t.DelayedTaskWithArgumentsAggregation).ToList();
                        if (tasksComputeByArgs.IsNullOrEmpty())
                        {
                            _delayedTasks.Add(task);
                        }
                        else
                        {
                            if (!task.AggregateArguments(tasksComputeByArgs))
                            {
                                _delayedTasks.Add(task);
                            }
                        }

                    }
                    else
                    {
                        // Without aggregation, only tasks of the same runtime type are compared by
                        // arguments.
                        foreach (var item in _delayedTasks.Where(t => t.GetType() == task.GetType()))
                        {
                            if (item.IsSameTaskArguments(task))
                            {
                                // Une autre tache a deja été enregistrée, la nouvelle est abandonnée
                                return;
                            }
                        }

                        _delayedTasks.Add(task);
                    }
                                           

                    // The timer is created once, by the first call that gets this far, and fires
                    // every _timerInterval milliseconds until disposed, even when the queue is
                    // empty.
                    if (_executeDelayedTaskTimer == null)
                    {
                        _executeDelayedTaskTimer = new Timer(_timerInterval);
                        _executeDelayedTaskTimer.Elapsed += ExecuteDelayedTaskTimer_Elapsed;
                        _executeDelayedTaskTimer.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Warn("AddDelayedTask error : " + ex.Message);
            }
        }      

        protected abstract bool CanExecuteSubTaskAsync();
        protected abstract void ExecuteSubTaskAsync(List<IClientRequestTask> subTasks, ClientInfo clientInfo, bool aggregate);

        #region Disposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
       

        /// <summary>
        /// Clears and nulls the queue, disposes the server ClientInfo, and stops, unhooks and
        /// disposes the timer, once only.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _delayedTasks?.Clear();
                    _delayedTasks = null;

                    _serverClientInfo?.Dispose();
                    _serverClientInfo = null;

                    if (_executeDelayedTaskTimer != null)
                    {
                        _executeDelayedTaskTimer.Stop();
                        _executeDelayedTaskTimer.Elapsed -= ExecuteDelayedTaskTimer_Elapsed;
                        _executeDelayedTaskTimer.Dispose();
                        _executeDelayedTaskTimer = null;                        
                    }
                }
                _disposed = true;
            }
        }
        #endregion

        private void StartExecuteDelayedTaskTimer()
        {
            try
            {
                if (_executeDelayedTaskTimer != null && !_executeDelayedTaskTimer.Enabled)
                    _executeDelayedTaskTimer.Enabled = true;
            }
            catch (Exception ex)
            {
                _logger.Warn("TaskAggregator.StartExecuteDelayedTaskTimer error : " + ex.Message);
            }
        }

        private void StopExecuteDelayedTaskTimer()
        {
            try
            {
                if (_executeDelayedTaskTimer != null && _executeDelayedTaskTimer.Enabled)
                    _executeDelayedTaskTimer.Enabled = false;
            }
            catch (Exception ex)
            {
                _logger.Warn("TaskAggregator.StopExecuteDelayedTaskTimer error : " + ex.Message);                
            }
        }

        /// <summary>
        /// System.Timers raises Elapsed on a thread-pool thread.
        /// </summary>
        private void ExecuteDelayedTaskTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            LaunchDelayedTasks();
        }

        private void LaunchDelayedTasks()
        {
            try
            {
                // Checked before the snapshot, so when execution is not possible the queue stays
                // intact for a later tick.
                if (!CanExecuteSubTaskAsync())
                    return;

                List<IClientRequestTask> tasksClone = null;
                lock (_syncLock)
                {
                    if (_delayedTasks != null)
                    {
                        // The copy lets the tasks run outside the lock while new ones keep
                        // arriving in the emptied queue.
                        tasksClone = _delayedTasks.ToList();
                        _delayedTasks.Clear();
                    }
                }

                if (tasksClone.IsNullOrEmpty())
                {
                    return;
                }

                // The timer is paused during the hand-off and re-enabled afterwards, which
                // restarts its interval. Tasks go in ascending DelayedTaskPriority, with ties in
                // queue order: priorities 5, 1, 3 run as 1, 3, 5.
                StopExecuteDelayedTaskTimer();
                // Executer le reste des tâches d'un seul coup
                 ExecuteSubTaskAsync(tasksClone.OrderBy(t => t.DelayedTaskPriority).ToList());
                StartExecuteDelayedTaskTimer();
            }
            catch (Exception ex)
            {                
                _logger.Warn("AddDelayedTask error : " + ex.Message);
            }
        }
        /// <summary>
        /// Every batch runs under the server ClientInfo with aggregate set to false.
        /// </summary>
        private void ExecuteSubTaskAsync(List<IClientRequestTask> tasks)
        {
            ExecuteSubTaskAsync(tasks, _serverClientInfo, false);
        }
    }
}
