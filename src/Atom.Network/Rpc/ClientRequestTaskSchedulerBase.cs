using Atom.Core;
using NLog;
using System;
using System.Collections.Generic;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Atom.Network.Rpc
{
    /// <summary>
    /// Classe de déclenchement des tâches de polling
    /// </summary>
    public abstract class ClientRequestTaskSchedulerBase : IDisposable
    {
        #region Fields

        private bool _disposed = false;
        private Timer _internalTimer;
        private List<IClientRequestTask> _clientRequestTasks;
        private readonly object _tasksLock = new object();

        private Logger _logger = LogManager.CreateNullLogger();

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Polling base: every interval, runs each registered task with no argument and sends any
        /// message that comes back with a result to all clients.
        /// </summary>
        public ClientRequestTaskSchedulerBase(int interval)
        {
            _logger = LogManager.GetCurrentClassLogger();

            _clientRequestTasks = new List<IClientRequestTask>();

            // The timer is created disabled; it only starts via StartTaskTimer, and only once at
            // least one task is registered.
            _internalTimer = new Timer(interval);
            _internalTimer.Elapsed += InternalTimer_Elapsed;
        }

        #endregion Constructor

        #region Properties

        public Logger Logger
        {
            get { return _logger; }
        }

        #endregion Properties

        #region Public methods

        public void AddTask(IClientRequestTask task)
        {
            if (task == null)
            {
                return;
            }

            // Guards against a subclass or later code having cleared the list; the constructor
            // always creates it.
            if (_clientRequestTasks == null)
            {
                _clientRequestTasks = new List<IClientRequestTask>();
            }

            lock (_tasksLock)
            {
                _clientRequestTasks.Add(task);
            }
        }

        public void StartTaskTimer()
        {
            try
            {
                // Starting with no tasks is a silent no-op, so AddTask must come before
                // StartTaskTimer.
                if (_internalTimer != null && !_internalTimer.Enabled &&
                    !_clientRequestTasks.IsNullOrEmpty())
                {
                    _internalTimer.Enabled = true;
                }
            }
            catch (Exception e)
            {
                _logger.Warn("ClientRequestTaskScheduler.StartTaskTimer error : " + e.Message);
            }
        }

        public void StopTaskTimer()
        {
            try
            {
                if (_internalTimer != null && _internalTimer.Enabled)
                {
                    _internalTimer.Enabled = false;
                }
            }
            catch (Exception e)
            {
                _logger.Warn("ClientRequestTaskScheduler.StopTaskTimer error : " + e.Message);
            }
        }

        /// <summary>
        /// Receives only messages whose HasResult is true; messages with no result are never
        /// broadcast.
        /// </summary>
        protected abstract void SendToAllClient(IMessage message);

        /// <summary>
        /// Configurez l'intervale du timer.
        /// </summary>
        /// <param name="value">The timer interval.</param>
        public void SetInterval(int value)
        {
            // Interval is compared and set only when it differs, so an unchanged value leaves the
            // timer as it is.
            if (_internalTimer != null && _internalTimer.Interval != value)
            {
                _internalTimer.Interval = value;
            }
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        /// <remarks>
        /// This method must be public per MS design guidlines.
        /// </remarks>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        /// <remarks>
        /// The virtual dispose method that allows classes inherithed from this one to
        /// dispose their resources too.
        /// </remarks>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                // clean managed resources here.
                if (disposing)
                {
                    // Unhooking Elapsed before disposing keeps a pending tick from calling back
                    // into a disposed scheduler.
                    if (_internalTimer != null)
                    {
                        _internalTimer.Stop();
                        _internalTimer.Elapsed -= InternalTimer_Elapsed;
                        _internalTimer.Dispose();
                        _internalTimer = null;
                    }
                }

                _disposed = true;
            }
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Runs on a timer thread; a snapshot of the list taken under a lock is enumerated, so tasks
        /// added while the timer runs are picked up on the next pass.
        /// </summary>
        private void InternalTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (!_clientRequestTasks.IsNullOrEmpty())
                {
                    _logger.Debug(string.Format("ClientRequestTaskScheduler Elapsed at {0}", DateTime.Now));

                    // The timer stays stopped while tasks run, so a slow pass never overlaps the
                    // next tick; the gap between passes is the interval plus the run time.
                    StopTaskTimer();

                    IMessage message;
                    IClientRequestTask[] tasks;
                    lock (_tasksLock)
                    {
                        tasks = _clientRequestTasks.ToArray();
                    }
                    foreach (IClientRequestTask task in tasks)
                    {
                        if (task != null)
                        {
                            // Reformat les messages avec un result Empty pour le Polling
                            task.ResetMessageResult();

                            // Polling calls Execute with a null argument, so tasks used here must
                            // accept null.
                            message = task.Execute(null);
                            if (message != null && message.HasResult)
                            {
                                SendToAllClient(message);
                            }

                            // Libère le message après son traitement
                            task.ResetMessageResult();
                        }
                    }

                    // Also called from the catch block, so one failing task does not leave the
                    // scheduler stopped.
                    StartTaskTimer();
                }
            }
            catch (Exception ex)
            {
                _logger.Warn("ClientRequestTaskScheduler error : " + ex.Message);
                StartTaskTimer();
            }
        }

        #endregion Private methods
    }
}
