/*
 * NLog target, registered under the name "MvpNLogAsync", that turns each log event into an
 * MvpNLogMsgArg. That object holds the rendered layout text and the event's properties. The target
 * then sends it through MvpMsgManager on a thread-pool task, under the name held in
 * MvpMessageName.
 */
using NLog;
using NLog.Targets;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Atom.Mvp
{
    [Target("MvpNLogAsync")]
    public sealed class MvpNLogAsyncTarget : AsyncTaskTarget
    {
        public MvpNLogAsyncTarget()
        {
            // Without this, GetAllProperties would leave the event's own properties out of
            // LogProperties.
            IncludeEventProperties = true;
        }

        private string _MvpMessageName;
        /// <summary>
        /// Must equal the string subscribers registered with. Otherwise Send finds no subscriber
        /// list and the log event reaches no one.
        /// </summary>
        public string MvpMessageName { get { return _MvpMessageName; } set { _MvpMessageName = value; } }

        #region method
        /// <summary>
        /// Writes the specified logging event as an Mvp message.
        /// </summary>
        /// <param name="logEvent"></param>
        /// <returns></returns>
        protected override Task WriteAsyncTask(LogEventInfo logEvent, CancellationToken token)
        {
            string msg = RenderLogEvent(Layout, logEvent);
            IDictionary<string, object> _prop = GetAllProperties(logEvent);

            return WriteMvpMsgTask(new MvpNLogMsgArg { MessageLog = msg, LogProperties = _prop });
        }

        private async Task WriteMvpMsgTask(MvpNLogMsgArg _args)
        {
            // Subscribers' OnMvpMsgreceived runs on this thread-pool thread, not on the thread
            // that logged.
            await Task.Run(() => Mvp.MvpMsgManager.Instance.Send(_MvpMessageName, _args));
        }
        #endregion
    }

    public sealed class MvpNLogMsgArg
    {
        private string _messageLog;
        public string MessageLog { get { return _messageLog; } set { _messageLog = value; } }

        private IDictionary<string, object> _logProperties;
        public IDictionary<string, object> LogProperties { get { return _logProperties; } set { _logProperties = value; } }
    }
}
