/*
 * Queues string-keyed messages and delivers them from a timer tick to one handler per key.
 * TryAddToMsQueue posts messages. ProcessTimer_Elapsed pauses the timer while ProcessLoop drains
 * the queue through TryDequeueMessage into the handlers in ProcessActions. Keys in
 * GroupMessageList are merged: a post whose key is still queued is appended to that entry's list.
 * SuspendProcessLoop blocks both posting and draining while ReInitMessageQueue empties the queue.
 */
using Atom.Core.Security;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Atom.Mvp
{
    /// <summary>
    /// Castle's singleton lifestyle gives one instance per container, so every resolver shares the
    /// queue and the handler table.
    /// </summary>
    [Castle.Core.Singleton]
    public abstract class ServiceAsync<T> : Service<T> where T : Model
    {
        #region Attributs

        /// <summary>
        /// Accessed through SuspendProcessLoop's lock; ReInitMessageQueue also clears it under that
        /// same lock.
        /// </summary>
        private volatile bool suspendProcessLoop;

        /// <summary>
        /// For process order sending message ?
        /// </summary>
        private ConcurrentQueue<KeyValuePair<string, List<object>>> actionQueue;

        //For process order message grouping, it's means for example if a message is posted two times, It can be not necessary for treatment
        //For example : SendProjectPropertiesChanged(projectPropertiesChanged)
        private Timer processTimer;

        /// <summary>
        /// One handler per message key; a dequeued message whose key has no entry here is dropped.
        /// </summary>
        private Dictionary<string, Action<List<object>>> subscribersList;
        /// <summary>
        /// Keys whose pending posts are merged into one queued entry; membership is tested
        /// case-insensitively.
        /// </summary>
        private List<string> groupMessageList;
        private bool allowNullArguments;
        private int timerInterval = 500;//millisecond

        private object lockPrefSuspendProcessLoop = new object();

        /// <summary>
        /// Makes the grouping scan-and-append atomic with TryDequeueMessage, so a value is only
        /// appended to an entry still in the queue, never to one already dequeued.
        /// </summary>
        private object msglock = new object();

        #endregion Attributs

        #region Constructors

        /// <summary>
        /// Sets up the timer with the interval in milliseconds but does not start it; null values
        /// stay refused.
        /// </summary>
        public ServiceAsync(int timerInterval)
        {
            this.timerInterval = timerInterval;
            this.groupMessageList = new List<string>();
            this.actionQueue = new ConcurrentQueue<KeyValuePair<string, List<object>>>();
            this.subscribersList = new Dictionary<string, Action<List<object>>>();

            this.processTimer = new Timer();
            this.processTimer.Interval = this.timerInterval;
            this.processTimer.Elapsed += ProcessTimer_Elapsed;
        }

        public ServiceAsync(int timerInterval, bool allowNullArguments) : this(timerInterval)
        {
            this.allowNullArguments = allowNullArguments;
        }

        #endregion Constructors

        #region Properties

        public Timer ProcessTimer { get { return this.processTimer; } }

        public Dictionary<string, Action<List<object>>> ProcessActions { get { return this.subscribersList; } }

        public List<string> GroupMessageList { get { return this.groupMessageList; } }

        public bool SuspendProcessLoop
        {
            get { lock (lockPrefSuspendProcessLoop) { return this.suspendProcessLoop; } }
            set
            {
                lock (lockPrefSuspendProcessLoop)
                {
                    this.suspendProcessLoop = value;
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The timer is stopped while draining and restarted afterwards, so the next tick comes a
        /// full interval after the loop ends.
        /// </summary>
        protected void ProcessTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.processTimer?.Stop();
            ProcessLoop();
            this.processTimer?.Start();
        }

        [SuppressMessage("Reliability", "CA2000:Ne pas supprimer les objets avant la fin de l’étendue", Justification = "<En attente>")]
        protected void ProcessLoop()
        {
            try
            {
                // Runs until the queue is empty, suspended or the dequeue fails, so one tick
                // delivers everything queued, including posts added while it runs.
                while (true)
                {
                    if (this.SuspendProcessLoop || this.actionQueue == null || this.actionQueue.IsEmpty)
                    {
                        break;
                    }

                    if (!TryDequeueMessage(out KeyValuePair<string, List<object>> action))
                    {
                        break;
                    }
                    if (!string.IsNullOrEmpty(action.Key))
                    {
                        // A null argument list is skipped unless allowNullArguments is set;
                        // continue keeps draining.
                        if (action.Value == null && this.allowNullArguments == false)
                        {
                            continue;
                        }
                        if (this.subscribersList.TryGetValue(action.Key, out Action<List<object>> handler))
                        {
                            // A throwing handler sends control to the catch, ending this tick;
                            // messages still queued wait for the next one.
                            handler(action.Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("MSG::ProcessLoop:" + ex.Message);
            }
        }

        protected void StopProcessTask()
        {
            try
            {
                if (this.processTimer != null)
                {
                    this.processTimer.Stop();
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("MvpMsgBrokerPro::StopProcessTask:" + ex.Message);
            }
        }

        protected void ReInitMessageQueue()
        {
            try
            {
                // Suspending first makes TryAddToMsQueue refuse new posts and ProcessLoop stop
                // while the queue is emptied.
                this.SuspendProcessLoop = true;

                if (this.actionQueue != null)
                {
                    while (this.actionQueue.Count > 0)
                    {
                        this.actionQueue.TryDequeue(out _);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("MvpMsgBrokerPro::ReInitMessageQueue:" + ex.Message);
            }
            finally
            {
                // Clears the flag even on failure, so posting resumes; it ends false whatever its
                // value before the call.
                lock (lockPrefSuspendProcessLoop)
                {
                    this.suspendProcessLoop = false;
                }
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="args"></param>
        protected void TryAddToMsQueue(KeyValuePair<string, object> args)
        {
            try
            {
                // A post is accepted only with a non-empty key and a non-null value, or a null
                // value when allowNullArguments is set; anything else is silently dropped.
                if (!string.IsNullOrEmpty(args.Key) && (args.Value != null || (args.Value == null && this.allowNullArguments)))
                {
                    if (!this.SuspendProcessLoop && this.actionQueue != null)//do not add element is false position
                    {
                        // Example: with "Save" grouped, posting ("Save", a) then ("Save", b)
                        // before a tick leaves one entry [a, b], so the handler runs once with
                        // both. The queued key must match exactly, since == is case-sensitive.
                        if (this.groupMessageList.Any(e => e.Equals(args.Key, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            lock (msglock)
                            {
                                foreach (var item in this.actionQueue)
                                {
                                    if (item.Key == args.Key && (item.Value != null || this.allowNullArguments))
                                    {
                                        item.Value.Add(args.Value);//add parameters to the existing action by reference
                                        return;
                                    }
                                }
                            }
                        }
                        // With no grouped match, a new entry with a one-element list goes to the
                        // back of the queue.
                        this.actionQueue.Enqueue(new KeyValuePair<string, List<object>>(args.Key, new List<object>() { args.Value }));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("MvpMsgBrokerPro::Add:" + ex.Message);
            }
        }

        protected bool TryDequeueMessage(out KeyValuePair<string, List<object>> msg)
        {
            lock (msglock)
            {
                return this.actionQueue.TryDequeue(out msg);
            }
        }

        #endregion Methods
    }
}
