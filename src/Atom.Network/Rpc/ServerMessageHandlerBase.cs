/*
 * Base for server-side handling of client messages, with subclasses supplying client lookup, task
 * creation and completion callbacks. Both entry points drop messages without credentials or with
 * an unknown client, stamp a receive id, count and log the message, and consult the optional
 * MessageCache before creating a task. The synchronous path answers from the cache on a hit and
 * otherwise executes the task inline, returning the message. The asynchronous path runs the task
 * on the thread pool and finishes in WorkCommandFinished, which caches the result, calls
 * ReceiveMessageASyncCompleted and starts sub-tasks. Sub-tasks are wired back to
 * WorkCommandFinished, so each link of a sub-task chain goes through the same completion steps.
 */
using System;
using System.Collections.Generic;
using Atom.Core;
using NLog;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Net;

namespace Atom.Network.Rpc
{
    
    public abstract class ServerMessageHandlerBase : IDisposable
    {
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private MessageCache _cache;
        private bool _enableCache;

        /// <summary>
        /// Guards _lastMsgReceiveId so that concurrent receives get distinct, increasing ids; the
        /// first message gets 1.
        /// </summary>
        private readonly object _msgReceiveIdPadlock = new object();
        private int _lastMsgReceiveId = 0;

        protected abstract ClientInfo GetInfoClient(ClientCredentials client);
        protected abstract IClientRequestTask CreateTask(IMessage msg);
        protected abstract void ReceiveMessageSyncCompleted(IMessage msg, ClientInfo clientInfo);
        protected abstract void ReceiveMessageASyncCompleted(IMessage msg, ClientInfo clientInfo);

        private bool _disposed;

        public ServerMessageHandlerBase(bool enableCache)
        {
            EnableCache = enableCache;
        }

        public bool EnableCache
        {
            get {return _enableCache; }
            // Setting true always creates a new, empty cache, so re-enabling discards earlier
            // entries; setting false removes the cache, and HandleCache and SetToCache then do
            // nothing.
            set
            {
                _enableCache = value;
                if (value)
                    _cache = new MessageCache();
                else
                    _cache = null;
            }
        }

        public bool Disposed { get { return _disposed; } }

        public void ResetCacheContexts(IEnumerable<string> contexts)
        {
            // Null or empty context lists are ignored.
            if (EnumerableTools.IsNullOrEmpty(contexts)) return;

            if (_cache != null)
                _cache.ResetContexts(contexts);
        }
        public void ResetFullCacheContexts()
        {
            if (_cache != null)
                _cache.ResetFullContexts();
        }
      

        public void ReceiveMessageAsync(IMessage msg)
        {
            ClientInfo client = null;

            try
            {
                // The message is dropped silently, with no reply, when the message, its
                // credentials or the matching ClientInfo is missing.
                if (msg == null || msg.Client == null ) return;

                client = GetInfoClient(msg.Client);
                if (client == null) return;

                SetMsgReceiveId(ref msg);
                client.ClientToServerMsgCount++;

                if (msg.IsLogged)
                    LogMessage(msg, client);

                IMessage msgFromCache = msg;
                // For an Invalidate message this clears the listed cache contexts; for a Read
                // message it may fill the result from the cache.
                HandleCache(ref msgFromCache);

                // Try to Find a command associted with the message receive
                IClientRequestTask cmd = CreateTask(msg);
                if (cmd == null) return;

                // The handler is subscribed before the task starts, so its TaskFinished event
                // reaches WorkCommandFinished, where the reply is completed.
                cmd.TaskFinished += WorkCommandFinished;
                // Runs on the thread pool so this method returns at once; exceptions thrown inside
                // ExecuteAsync do not reach the catch below.
                Task.Run(() => { cmd.ExecuteAsync(null); });                
            }
            catch (Exception ex)
            {
                // Failures are only logged with the client; the caller sees no error.
                _logger.Error("ReceiveMessageAsync from " + client + " error: " + ex.Message);
            }
        }

        public IMessage ReceiveMessageSynchrone(IMessage msg)
        {
            ClientInfo  client = null;

            try
            {
                // Returns null, meaning no reply, for a missing message, credentials or client,
                // for a message that no task handles, and for any exception.
                if (msg == null || msg.Client == null) return null;

                client = GetInfoClient(msg.Client);
                if (client == null) return null;

                SetMsgReceiveId(ref msg);
                client.ClientToServerMsgCount++;
                
                if (msg.IsLogged)
                    LogMessage(msg, client, true);

                // HandleCache works on the same object through msgFromCache, so a cache hit leaves
                // the result on msg itself.
                IMessage msgFromCache = msg;
                if (!HandleCache(ref msgFromCache))
                {

                    // Try to Find a command associted with the message receive
                    IClientRequestTask cmd = CreateTask(msg);
                    if (cmd == null) return null;

                    // The value ExecuteCmdSync returns is not used; the reply is the received
                    // message object.
                    ExecuteCmdSync(cmd, client);
                    // Arguments are cleared only after a fresh execution, before the message is
                    // cached and returned.
                    msgFromCache.ResetArgs();
                }

                // Does nothing for cache hits, since SetToCache skips results that came from the
                // cache.
                SetToCache(msgFromCache);
                ReceiveMessageSyncCompleted(msg, client);

                _logger.Info($"{msg.GetFormattedMsgLogHeader()} Sent");

                return msgFromCache;
            }
            catch (Exception ex)
            {
                _logger.Error("ReceiveMessageSynchrone from " + client + " error: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Hooks each task to WorkCommandFinished, then starts it with ExecuteAsync on the calling
        /// thread. Null entries are skipped, and a task that throws is logged without stopping the
        /// rest. A null clientInfo only skips the per-task log.
        /// </summary>
        public void ExecuteSubTaskAsync(List<IClientRequestTask> subTasks, ClientInfo clientInfo, bool aggregate = true)
        {
            if (subTasks.IsNullOrEmpty()) return;

            try
            {
                foreach (var item in subTasks)
                {
                    try
                    {
                        if (item == null) continue;

                        item.TaskFinished += WorkCommandFinished;
                        if(clientInfo!=null)
                            item.LogMessage(clientInfo);
                        item.ExecuteAsync(null);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error($"ExecuteSubTaskAsync {item.GetType().Name} from {clientInfo} error: {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("ExecuteSubTaskAsync error: " + ex.Message);
            }
        }
        /// <summary>
        /// Completion point for every task this class starts asynchronously. The order matters:
        /// arguments are cleared before the message is cached, the host name is set before the
        /// completion callback, and sub-tasks start last. The client is looked up again from the
        /// message; if that yields null, sub-tasks still run, only without per-task logging.
        /// </summary>
        public void WorkCommandFinished(IMessage msg, List<IClientRequestTask> subTasks)
        {
            try
            {
                msg.ResetArgs();
                SetToCache(msg);

                msg.Server = Dns.GetHostName();

                var client = GetInfoClient(msg.Client);
                ReceiveMessageASyncCompleted(msg, client);

                if (!subTasks.IsNullOrEmpty())
                    ExecuteSubTaskAsync(subTasks, client);
            }
            catch (Exception ex)
            {
                _logger.Error("WorkCommandFinished " + (msg?.GetType()?.Name ?? string.Empty) + " error : " + ex.Message);
            }
        }

       
        /// <summary>
        /// Executes on the caller's thread and returns the task's message, while sub-tasks start on
        /// the thread pool so the caller does not wait for them. No TaskFinished handler is added
        /// here.
        /// </summary>
        public IMessage ExecuteCmdSync(IClientRequestTask cmd, ClientInfo clientInfo = null)
        {
            if (cmd == null) return null;

            IMessage msg = cmd.Execute(null);

            Task.Run(() => { ExecuteSubTaskAsync(cmd.SubTasks, clientInfo); });
            return msg;
        }

        #region Dispose

        public void Dispose()
        {
            Dispose(true);            
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Standard dispose pattern: the cache is disposed once, and only on an explicit Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)                
                {
                    _cache?.Dispose();
                }

                _disposed = true;
            }
        }

        #endregion


        /// <summary>
        /// The message's measure points are initialized under the same lock, so measuring for each
        /// received message starts here.
        /// </summary>
        private void SetMsgReceiveId(ref IMessage msg)
        {
            if (msg == null)
                return;

            lock (_msgReceiveIdPadlock)
            {
                _lastMsgReceiveId++;
                msg.MsgReceiveId = _lastMsgReceiveId;
                msg.InitMeasurePoints();
            }
        }

        private void LogMessage(IMessage msg, ClientInfo clientInfo, bool isSynchrone = false)
        {
            if (msg == null || clientInfo == null)
                return;

            var type = isSynchrone ? "Sync" : "Async";
            _logger.Info($"{msg.GetFormattedMsgLogHeader()} Received {type} {clientInfo}");
        }
        
        /// <summary>
        /// Returns true only for a Read message found in the cache. The lookup is timed with a
        /// Stopwatch, and that time is stored on the message with the cached result. CreateCacheKey
        /// must run first because TryGetMessage uses msg.CacheKey. Invalidate messages clear their
        /// contexts and return false, as do None messages and every message while caching is off.
        /// </summary>
        private bool HandleCache(ref IMessage msg)
        {
            bool msgComputedFromCache = false;
            if (_cache != null && _enableCache)
            {
                if (msg.CacheAction == CacheAccess.Invalidate)
                {
                    _cache.ResetContexts(msg.CacheDataContexts);
                }
                else if (msg.CacheAction == CacheAccess.Read)
                {
                    msg.CreateCacheKey();

                    Stopwatch sw = Stopwatch.StartNew();

                    msgComputedFromCache = _cache.TryGetMessage(msg.CacheKey, out IMessage msgFromCache);

                    sw.Stop();

                    if (msgComputedFromCache)
                    {
                        msg.SetObjResultFromCache(msgFromCache.GetObjResult(), sw.Elapsed);
                        if (msg.IsLogged)
                           _logger.Info(msg.GetFormattedMsgLogHeader() + " Computed from the cache in "+msg.CacheAccessTime.TotalSeconds.ToString("0.000") + " s");
                    }
                }
            }
            return msgComputedFromCache;
        }

        /// <summary>
        /// Stores only Read messages whose result was computed rather than taken from the cache, so
        /// a hit is not written back.
        /// </summary>
        private void SetToCache( IMessage msg)
        {
            if (_cache != null && _enableCache && msg != null && msg.CacheAction == CacheAccess.Read && !msg.IsResultSettedFromCache)
            {
                _cache.SetMessage(msg);
            }
        }
    }
}
