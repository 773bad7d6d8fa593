/*
 * Runs an action and, when it fails or throws, reschedules a replacement task through the server's
 * task aggregator until a per-id failure count reaches a cap. Counters live in a concurrent
 * dictionary keyed by action id. A counter is created on the first failure and removed on success
 * or when the cap is reached, so a later failure starts a new cycle.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using System;
using System.Collections.Concurrent;

namespace Atom.Network.FailRetry
{
    public class ServiceFailRetry<T> : Service<T> where T : Model
    {
        private ConcurrentDictionary<string, FailRetryCounter> _retryCounters;
        private TaskAggregatorBase _taskAggregator;

        public ServiceFailRetry()
        {
            _retryCounters = new ConcurrentDictionary<string, FailRetryCounter>();
            // Null when the resolved handler does not implement
            // IServerMessageHandlerWithTaskAggregator; failures are then still counted but nothing
            // is rescheduled.
            _taskAggregator = (Kernel.Resolve<ServerMessageHandlerBase>() as Communication.Rpc.IServerMessageHandlerWithTaskAggregator)?.TaskAggregator;
        }

        /// <param name="id"></param>
        /// <param name="actionToMonitor"></param>
        /// <param name="resheduleTaskWhenFailed"></param>
        /// <param name="maxRetryCount">Must be in range [1..10]</param>
        public Result RetryWhenFail(string id, Func<Result> actionToMonitor, int maxRetryCount, IClientRequestTask resheduleTaskWhenFailed)
        {
            if (string.IsNullOrEmpty(id) || actionToMonitor == null || resheduleTaskWhenFailed == null || maxRetryCount < 1)
            {
                return Result.Fail("Bad RetryWhenFail arguments");
            }

            // Values above 10 are capped at 10 instead of being rejected.
            if(maxRetryCount > 10)
            maxRetryCount = 10;

            try
            {
                var res = actionToMonitor();
                if (res.IsFailure)
                {
                    CheckRetryCounter(id, maxRetryCount, resheduleTaskWhenFailed);
                }
                else
                {
                    _retryCounters.TryRemove(id, out _);
                }

                return res;
            }
            catch (Exception ex)
            {
                Logger.Warn(ex);
                CheckRetryCounter(id, maxRetryCount, resheduleTaskWhenFailed);

                return Result.Fail(ex.Message);
            }
        }
        private void CheckRetryCounter(string id, int maxRetryCount, IClientRequestTask resheduleTaskWhenFailed)
        {
            // Example with maxRetryCount 3: the first failure creates the counter at 1 and
            // reschedules, the next two raise it to 2 and 3 and reschedule, and the fourth logs
            // the limit and removes it, so there are three reschedules in all. AddDelayedTask may
            // still drop a reschedule as a duplicate.
            if (_retryCounters.TryGetValue(id, out var counter))
            {
                if (counter.RetryCount < maxRetryCount)
                {
                    counter.IncrementRetryCounter();
                    _taskAggregator?.AddDelayedTask(resheduleTaskWhenFailed);
                }
                else
                {
                    Logger.Info($"Max retry attempt reached for action {id}");
                    _retryCounters.TryRemove(id, out _);
                }
            }
            else
            {
                var retryCounter = new FailRetryCounter(id);
                _retryCounters.TryAdd(id, retryCounter);
                _taskAggregator?.AddDelayedTask(resheduleTaskWhenFailed);
            }
        }
    }
}
