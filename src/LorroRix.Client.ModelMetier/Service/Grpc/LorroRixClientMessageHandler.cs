using Atom.IO.LapReportFiles;
using Atom.Network.Grpc.Client;
using Atom.Network.Rpc;
using NLog;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;


namespace LorroRix.Client.ModelMetier.Service.Grpc
{
    /// <summary>
    /// Gére le client message handler.
    /// </summary>
    /// <seealso cref="Atom.Network.Rpc.ClientMessageHandlerBase" />
    public class LorroRixClientMessageHandler : ClientMessageHandlerBase
    {
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Initializes a new instance of the <see cref="LorroRixClientMessageHandler"/> class.
        /// </summary>
        public LorroRixClientMessageHandler()
        {
        }

        /// <summary>
        /// Creates the task that will handle the dequeued message
        /// </summary>
        /// <param name="msg">The message to process.</param>
        /// <returns>IServerResultTask.</returns>
        protected override IServerResultTask CreateTask(IMessage msg)
        {
            // Each dequeued message becomes a server result task chosen by RmMessageHelper.
            return RmMessageHelper.GetTask(msg);
        }

        /// <summary>
        /// Log debug message.
        /// </summary>
        /// <param name="txt">The text to log.</param>
        protected override void LogDebug(string txt)
        {
            this.logger.Debug(txt);
        }

        /// <summary>
        /// Log info message.
        /// </summary>
        /// <param name="txt">The text to log.</param>
        protected override void LogInfo(string txt)
        {
            this.logger.Info(txt);
        }

        /// <summary>
        /// Log info error.
        /// </summary>
        /// <param name="txt">The text to log.</param>
        protected override void LogError(string txt)
        {
            // Errors from the base handler are logged at Warn level, not Error.
            this.logger.Warn(txt);
        }

        /// <summary>
        /// Logs the trace.
        /// </summary>
        /// <param name="txt">The text to log.</param>
        protected override void LogTrace(string txt)
        {
            this.logger.Trace(txt);
        }
    }
}
