using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Atom.Network.Rpc
{
    /// <summary>
    /// Client side handling of the messages the server sends: each message (unwrapped when it
    /// comes raw) is turned into a server result task and executed in arrival order; an awaited
    /// answer is then handed to the waiting caller. MessageDone is raised for each message handled.
    /// </summary>
    public abstract class ClientMessageHandlerBase
    {
        private readonly ConcurrentDictionary<Guid, TaskCompletionSource<IMessage>> _synchroneWaits = new();
        private BlockingCollection<IMessage> _queue;

        protected ClientMessageHandlerBase()
        {
            Initialize();
        }

        public event EventHandler<MessageEventArgs> MessageDone;

        /// <summary>
        /// Longest wait for the answer to a synchronous message.
        /// </summary>
        public TimeSpan SynchroneTimeout { get; set; } = TimeSpan.FromMinutes(5);

        protected abstract IServerResultTask CreateTask(IMessage msg);

        protected abstract void LogDebug(string txt);

        protected abstract void LogInfo(string txt);

        protected abstract void LogError(string txt);

        protected abstract void LogTrace(string txt);

        /// <summary>
        /// Starts a new queue (the old one ends once it has handled what it holds) and releases every
        /// caller still waiting for an answer.
        /// </summary>
        public void Initialize()
        {
            var old = Interlocked.Exchange(ref _queue, new BlockingCollection<IMessage>());
            old?.CompleteAdding();
            ReleaseSynchroneWaits();
            var queue = _queue;
            Task.Factory.StartNew(() => ProcessQueue(queue), TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Releases every caller still waiting for an answer (they get null), as when the
        /// connection ends.
        /// </summary>
        public void ReleaseSynchroneWaits()
        {
            foreach (var wait in _synchroneWaits.Values)
                wait.TrySetResult(null);
            _synchroneWaits.Clear();
        }

        public void EnqueueMessage(IMessage msg)
        {
            if (msg == null)
                return;
            try
            {
                _queue.Add(msg);
            }
            catch (InvalidOperationException)
            {
                // Queue closed by Initialize: the message belonged to the previous connection.
            }
        }

        public void AddMessageSynchroneToWait(Guid msgId)
        {
            _synchroneWaits[msgId] = new TaskCompletionSource<IMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        public void RemoveMessageSynchroneToWait(Guid msgId)
        {
            if (_synchroneWaits.TryRemove(msgId, out var wait))
                wait.TrySetResult(null);
        }

        /// <summary>
        /// Blocks until the answer to the message arrives (or has arrived) and its task has run;
        /// null after the timeout or a reset. The entry is removed here.
        /// </summary>
        public IMessage WaitMessageSynchrone(Guid msgId)
        {
            if (!_synchroneWaits.TryGetValue(msgId, out var wait))
                return null;
            var answered = wait.Task.Wait(SynchroneTimeout);
            RemoveMessageSynchroneToWait(msgId);
            if (answered)
                return wait.Task.Result;
            LogError($"No answer to message {msgId} within {SynchroneTimeout.TotalSeconds:0} s");
            return null;
        }

        private void ProcessQueue(BlockingCollection<IMessage> queue)
        {
            foreach (var received in queue.GetConsumingEnumerable())
            {
                var msg = received;
                try
                {
                    // A raw message carries the message the server serialized (UseRawMessages).
                    if (msg is MessageRaw raw)
                        msg = raw.Result.ToMessage();
                    LogTrace($"{msg.GetFormattedMsgLogHeader()} Received");
                    var task = CreateTask(msg);
                    if (task == null)
                    {
                        LogDebug($"{msg.GetType().Name}: no task for this message");
                    }
                    else
                    {
                        task.ExecuteTask();
                        task.FinalizeTask();
                    }
                }
                catch (Exception ex)
                {
                    LogError($"{msg.GetType().Name} handling error: {ex.Message}");
                }
                // An awaited answer is released only once its task has run.
                if (_synchroneWaits.TryGetValue(received.MsgId, out var wait))
                    wait.TrySetResult(msg);
                OnMessageDone(msg);
            }
        }

        private void OnMessageDone(IMessage msg)
        {
            try
            {
                MessageDone?.Invoke(this, new MessageEventArgs(msg));
            }
            catch (Exception ex)
            {
                LogError("MessageDone handler error: " + ex.Message);
            }
        }
    }
}
