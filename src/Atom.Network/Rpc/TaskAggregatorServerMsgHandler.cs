/*
 * Concrete aggregator that hands each batch to a ServerMessageHandlerBase, so delayed tasks finish
 * through that handler's WorkCommandFinished like other sub-tasks. It runs them under a fixed
 * server identity built at construction. The unit-test subclass skips the queue and executes each
 * task at once on the caller's thread.
 */
using Atom.Core;
using NLog;
using System;
using System.Collections.Generic;


namespace Atom.Network.Rpc
{
    /// <summary>
    /// Permet d'agreger plusieurs actions qui sont destinées à la meme source (EL ou Block par exemple)
    /// afin de limiter l'impact en ressource de la sauvegarde des données
    /// </summary>
    public class TaskAggregatorServerMsgHandler : TaskAggregatorBase
    {
        private ServerMessageHandlerBase _msgHandler;
        public TaskAggregatorServerMsgHandler(ServerMessageHandlerBase msgHandler, int timerInterval) : base(timerInterval)
        {
            _logger = LogManager.GetCurrentClassLogger();
            _msgHandler = msgHandler;
            // Fixed identity: an empty Guid, the local machine name and the construction time,
            // with ClientInfoCategory.Server marking it as the server itself.
            var clientCredential = new ClientCredentials() { TypeClient = "Server", UserLogin = "TeamdbServer", VersionClient = "Last", IdClient = Guid.Empty };
            _serverClientInfo = new ClientInfo(clientCredential, clientCredential.VersionClient, clientCredential.IdClient, clientCredential.TypeClient, clientCredential.UserLogin, DateTime.Now, clientCredential.UserLogin, Environment.MachineName, ClientInfoCategory.Server);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                _msgHandler = null;
            }
        }
        /// <summary>
        /// False only once the handler is null, and LaunchDelayedTasks then leaves the queue
        /// untouched.
        /// </summary>
        protected override bool CanExecuteSubTaskAsync()
        {
            return _msgHandler != null;
        }

        protected override void ExecuteSubTaskAsync(List<IClientRequestTask> subTasks, ClientInfo clientInfo, bool aggregate)
        {
            try
            {
                 _msgHandler?.ExecuteSubTaskAsync(subTasks, clientInfo, aggregate);
            }
            catch (Exception ex)
            {
                _logger.Warn("ExecuteSubTaskAsync error : " + ex.Message);
            }
        }
    }

    public class TaskAggregatorServerMsgHandlerForUnitTest : TaskAggregatorServerMsgHandler
    {
        /// <summary>
        /// Interval of 1 ms, though the AddDelayedTask override below never starts the timer.
        /// </summary>
        public TaskAggregatorServerMsgHandlerForUnitTest(ServerMessageHandlerBase msgHandler) : base(msgHandler, 1)
        {
        }

        /// <summary>
        /// Runs the task immediately and synchronously, so no monitor task, duplicate check or
        /// priority order applies, and the returned message is ignored.
        /// </summary>
        public override void AddDelayedTask(IClientRequestTask task)
        {
            if (task == null || DisableAddDelayedTask)
                return;
            try
            {
                // Forcer l'execution synchrone
                task.Execute(null);
            }
            catch (Exception ex)
            {
                _logger.Warn("AddDelayedTask error : " + ex.Message);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
