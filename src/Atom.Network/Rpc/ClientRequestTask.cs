using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Atom.Network.Rpc
{
    /// <summary>
    /// Server side work for one client message: executes it, fills its result and may add sub
    /// tasks that the message handler runs afterwards.
    /// </summary>
    public abstract class ClientRequestTask<TM> : IClientRequestTask where TM : class, IMessage
    {
        protected ClientRequestTask(TM msg)
        {
            Msg = msg;
        }

        public event TaskFinishedEventHandler TaskFinished;

        public TM Msg { get; }

        public List<IClientRequestTask> SubTasks { get; } = new List<IClientRequestTask>();

        public bool IsDelayedTask => Msg?.IsDelayedTask ?? false;

        public int DelayedTaskPriority => Msg?.DelayedTaskPriority ?? 0;

        public bool DelayedTaskWithArgumentsAggregation { get; set; }

        public bool LogTaskInfoOnlyIfHasResult { get; set; }

        public IClientRequestTask MonitorTask { get; private set; }

        public bool HasMonitorTask => MonitorTask != null;

        public void AddMonitorTask(IClientRequestTask task)
        {
            MonitorTask = task;
        }

        public abstract void LogMessage(ClientInfo clientInfo);

        public abstract void LogInfo(string txt);

        protected abstract void BeforeExecuteTask();

        protected abstract void ExecuteTask();

        protected abstract void FinalizeTask();

        /// <summary>
        /// Runs the task and returns its message with the result set.
        /// </summary>
        public IMessage Execute(object threadContext)
        {
            var watch = Stopwatch.StartNew();
            BeforeExecuteTask();
            try
            {
                ExecuteTask();
            }
            finally
            {
                FinalizeTask();
            }
            watch.Stop();

            if (Msg != null)
            {
                Msg.MeasurePoints?.AddMsgMeasurePointProcessTime(watch.Elapsed.TotalMilliseconds);
                if (Msg.MaxExecutionTimeExpected.HasValue && watch.Elapsed > Msg.MaxExecutionTimeExpected.Value)
                    LogInfo($"{Msg.GetFormattedMsgLogHeader()} Executed in {watch.Elapsed.TotalSeconds:0.000} s, more than the {Msg.MaxExecutionTimeExpected.Value.TotalSeconds:0} s expected");
                else if (Msg.IsLogged && (!LogTaskInfoOnlyIfHasResult || Msg.HasResult))
                    LogInfo($"{Msg.GetFormattedMsgLogHeader()} Executed in {watch.Elapsed.TotalSeconds:0.000} s");
            }
            return Msg;
        }

        /// <summary>
        /// Runs the task, then raises TaskFinished with the message and the sub tasks.
        /// </summary>
        public void ExecuteAsync(object threadContext)
        {
            var msg = Execute(threadContext);
            TaskFinished?.Invoke(msg, SubTasks);
        }

        public virtual bool IsSameTaskArguments(IClientRequestTask task)
        {
            return task is ClientRequestTask<TM> other && Msg != null && other.Msg != null && Msg.IsSameArgument(other.Msg);
        }

        /// <summary>
        /// Merges this task's arguments into one of the queued tasks; false when it cannot.
        /// </summary>
        public virtual bool AggregateArguments(List<IClientRequestTask> tasks)
        {
            return false;
        }

        public void ResetMessageResult()
        {
            Msg?.ResetResult();
        }
    }
}
