/*
 * Collects keyed messages from any thread into a queue and, on each timer tick, hands them in
 * arrival order to per-key actions. TryAddToMsQueue enqueues each payload as a one-item list, or
 * appends it to a waiting entry when its key is listed in GroupMessageList, so bursts of one kind
 * arrive as a single batch. The constructors do not start the timer; Initialize stops it, runs
 * ClearData and LoadData, and then AfterInitialize starts it. IsInitializing and IsClearingQueue
 * pause draining, and IsClearingQueue also blocks adding; CloseView sets IsClearingQueue and stops
 * the timer.
 */
namespace Atom.Mvp.Wpf
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Timers;

    public abstract class PresenterAsyncWpf<T> : PresenterBaseWpf<T> where T : class, IViewDataUpdateWpf
    {
        private readonly object _initLock = new();
        private readonly object _clearQueueLock = new();
        /// <summary>
        /// Read on the timer's thread and set by Initialize, ReInitBlockingCollection and
        /// CloseView; the properties below wrap them in locks.
        /// </summary>
        private volatile bool _isInitializing;
        private volatile bool _isClearingQueue;

        private readonly int _dispatcherInterval;
        /// <summary>
        /// Each entry is a key plus the list of payloads gathered for it; for grouped keys, more
        /// payloads may be appended while the entry waits.
        /// </summary>
        private ConcurrentQueue<KeyValuePair<string, List<object>>> _msgQueue;
        private readonly System.Timers.Timer _processTimer;
        private readonly Dictionary<string, Action<List<object>>> _processActions;
        /// <summary>
        /// Held by TryDequeueMessage and by the grouped append in TryAddToMsQueue, so a payload is
        /// not appended to an entry while TryDequeueMessage is taking that entry off the queue.
        /// </summary>
        private readonly object _msQueueLock = new();
        private readonly List<string> _groupMessageList;

        /// <summary>
        /// The timer gets its interval here but stays stopped until AfterInitialize starts it.
        /// </summary>
        protected PresenterAsyncWpf(T aView, int dispatcherInterval) : base(aView, false)
        {
            _dispatcherInterval = dispatcherInterval;
            _groupMessageList = [];
            _msgQueue = new ConcurrentQueue<KeyValuePair<string, List<object>>>();
            _processActions = new Dictionary<string, Action<List<object>>>();
            _processTimer = new System.Timers.Timer
            {
                Interval = _dispatcherInterval,
            };
            _processTimer.Elapsed += ProcessTimerElapsed;
        }

        protected PresenterAsyncWpf(T aView, int dispatcherInterval, bool disableLicenceCheck) : base(aView, disableLicenceCheck)
        {
            _dispatcherInterval = dispatcherInterval;
            _groupMessageList = [];
            _msgQueue = new ConcurrentQueue<KeyValuePair<string, List<object>>>();
            _processActions = new Dictionary<string, Action<List<object>>>();
            _processTimer = new System.Timers.Timer
            {
                Interval = _dispatcherInterval,
            };
            _processTimer.Elapsed += ProcessTimerElapsed;
        }

        public System.Timers.Timer ProcessTimer => _processTimer;

        /// <summary>
        /// Subclasses register one action per message key; messages with an unregistered key are
        /// dequeued and dropped.
        /// </summary>
        public Dictionary<string, Action<List<object>>> ProcessActions => _processActions;

        /// <summary>
        /// Keys whose queued payloads are batched; incoming keys are matched against this list
        /// ignoring case.
        /// </summary>
        public List<string> GroupMessageList => _groupMessageList;

        public bool IsInitializing
        {
            get { lock (_initLock) { return _isInitializing; } }
            set { lock (_initLock) { _isInitializing = value; } }
        }

        public bool IsClearingQueue
        {
            get { lock (_clearQueueLock) { return _isClearingQueue; } }
            set { lock (_clearQueueLock) { _isClearingQueue = value; } }
        }

        /// <summary>
        /// Setting IsClearingQueue first makes TryAddToMsQueue reject new messages and a running
        /// ProcessLoop stop before its next dequeue; base.CloseView runs even if stopping the timer
        /// throws.
        /// </summary>
        public override void CloseView()
        {
            try
            {
                IsClearingQueue = true;
                StopProcessTask();
            }
            catch (Exception e)
            {
                Logger.Warn($"CloseView warning : {e.Message}");
            }
            finally
            {
                base.CloseView();
            }

        }

        #region Protected member block

        protected abstract void ClearData();

        protected abstract void LoadData();

        /// <summary>
        /// IsInitializing is raised first so a drain already running on the timer thread stops at
        /// its next iteration. The timer is stopped before ClearData and LoadData, and the finally
        /// block clears the flag before AfterInitialize restarts the timer, even when loading
        /// fails.
        /// </summary>
        protected void Initialize()
        {
            IsInitializing = true;

            try
            {
                ProcessTimer.Stop();
                BeginInitializing();
                ClearData();
                LoadData();
            }
            catch (Exception e)
            {
                Logger.Warn("PresenterAsync.Initialize error : " + e.Message);
            }
            finally
            {
                IsInitializing = false;
                EndInitializing();
                AfterInitialize();
            }
        }

        protected virtual void AfterInitialize()
        {
            try
            {
                ProcessTimer.Start();
            }
            catch (Exception e)
            {
                Logger.Warn("PresenterAsync.AfterInitialize error : " + e.Message);
            }
        }

        protected virtual void BeginInitializing()
        {
        }

        protected virtual void EndInitializing()
        {
        }

        protected void ProcessLoop()
        {
            try
            {
                // Drains until the queue is empty or either flag is raised; entries with an empty
                // key or a null list are discarded.
                while (!IsInitializing & !IsClearingQueue && _msgQueue != null)
                {
                    if (!TryDequeueMessage(out var msg))
                    {
                        break; // nothing in queue
                    }

                    if (string.IsNullOrEmpty(msg.Key))
                    {
                        continue;
                    }

                    if (msg.Value == null)
                    {
                        continue;
                    }

                    // call registered process action
                    if (_processActions.TryGetValue(msg.Key, out var processAction))
                    {
                        processAction.Invoke(msg.Value);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception from an action ends this drain; messages behind it stay queued for
                // the next tick.
                Logger.Warn($"ProcessLoop error : {e.Message}");
            }
        }

        protected void StopProcessTask()
        {
            try
            {
                _processTimer?.Stop();
            }
            catch (Exception e)
            {
                Logger.Warn($"StopProcessTask warning : {e.Message}");
            }
        }

        /// <summary>
        /// Raising IsClearingQueue while emptying the queue makes concurrent TryAddToMsQueue calls
        /// drop their messages and stops ProcessLoop; the flag is lowered again in finally.
        /// </summary>
        protected void ReInitBlockingCollection()
        {
            try
            {
                IsClearingQueue = true;

                while (_msgQueue is { Count: > 0 })
                {
                    _msgQueue.TryDequeue(out _);
                }
            }
            catch (Exception)
            {
                // if something wrong simply do nothing
            }
            finally
            {
                IsClearingQueue = false;
            }
        }

        /// <summary>
        /// Drops messages with an empty key or a null value, and drops every message while
        /// IsClearingQueue is set.
        /// </summary>
        protected void TryAddToMsQueue(KeyValuePair<string, object> args)
        {
            try
            {
                if (string.IsNullOrEmpty(args.Key))
                {
                    return;
                }

                if (args.Value == null)
                {
                    return;
                }

                if (IsClearingQueue)
                {
                    return;
                }

                if (_msgQueue == null)
                {
                    return;
                }

                // With Price in GroupMessageList and (Price, [a]) still queued, adding (Price, b)
                // turns that entry into (Price, [a, b]) and enqueues nothing. The queue match uses
                // ordinal ==, so a key that matches the group list only ignoring case, or that has
                // no waiting entry, falls through and is enqueued as a new one-item list.
                if (_groupMessageList.Any(m => m.Equals(args.Key, StringComparison.InvariantCultureIgnoreCase)))
                {
                    lock (_msQueueLock)
                    {
                        // break if match is made
                        foreach (var kv in _msgQueue)
                        {
                            if (kv.Key == args.Key)
                            {
                                if (kv.Value == null)
                                {
                                    continue;
                                }

                                kv.Value.Add(args.Value);
                                return;
                            }
                        }
                    }
                }

                // add as a list anyway
                _msgQueue.Enqueue(new KeyValuePair<string, List<object>>(args.Key, new List<object> { args.Value }));
            }
            catch (Exception)
            {
                // if something wrong simply do nothing
            }
        }

        protected virtual void AfterProcessLoopAction()
        {
        }

        protected bool TryDequeueMessage(out KeyValuePair<string, List<object>> msg)
        {
            lock (_msQueueLock)
            {
                return _msgQueue.TryDequeue(out msg);
            }
        }
        #endregion Protected member block

        #region Private member block
        /// <summary>
        /// Stops the timer during the drain, so the next interval is counted from the end of this
        /// one and ticks do not pile up while actions run.
        /// </summary>
        private void ProcessTimerElapsed(object sender, ElapsedEventArgs e)
        {
            _processTimer?.Stop();
            ProcessLoop();
            AfterProcessLoop();
            _processTimer?.Start();
        }


        /// <summary>
        /// AfterProcessLoopAction runs after every tick, even when the queue was empty, unless
        /// either flag is raised.
        /// </summary>
        private void AfterProcessLoop()
        {
            if (IsInitializing || IsClearingQueue)
            {
                return;
            }

            AfterProcessLoopAction();
        }
        #endregion Private member block
    }
}
