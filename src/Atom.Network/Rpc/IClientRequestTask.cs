using Atom.Core;

using System.Collections.Generic;

namespace Atom.Network.Rpc
{
    /// <param name="msg"></param>
    /// <param name="subTasks">SubTasks à executer a la fin de la tache principale</param>
    public delegate void TaskFinishedEventHandler(IMessage msg, List<IClientRequestTask> subTasks);

    /// <summary>
    /// A unit of server work started from a client request, possibly delayed, merged with others,
    /// or followed by sub-tasks.
    /// </summary>
    public interface IClientRequestTask
    {
        event TaskFinishedEventHandler TaskFinished;
        void ExecuteAsync(object threadContext);        
        IMessage Execute(object threadContext);
        void LogMessage(ClientInfo clientInfo);
        void LogInfo(string txt);
        
        /// <summary>
        /// Liste des taches à executer apres ExecuteTask
        /// </summary>
        List<IClientRequestTask> SubTasks { get; }
        bool IsDelayedTask { get; }
        int DelayedTaskPriority { get; }
        bool DelayedTaskWithArgumentsAggregation { get; set; }
        bool LogTaskInfoOnlyIfHasResult { get; set; }
        
        /// <summary>
        /// Permet d'identifier si cette tache est identique via les memes arguments
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        bool IsSameTaskArguments(IClientRequestTask task);
        /// <summary>
        /// Permet d'agreger plusiers arguments en un seul
        /// </summary>
        /// <param name="tasks"></param>
        /// <returns></returns>
        bool AggregateArguments(List<IClientRequestTask> tasks);

        /// <summary>
        /// Members below are used by the aggregator to attach a monitor task once.
        /// </summary>
        void ResetMessageResult();
        IClientRequestTask MonitorTask { get; }
        bool HasMonitorTask { get; }
        void AddMonitorTask(IClientRequestTask task);
    }
}
