/*
 * Fills the log view from a listening service: past lines are parsed straight into Logs at
 * construction, and each new line goes through AddTraceToLogView onto the view's dispatcher.
 */
using Atom.Mvp.Wpf.Views.Interfaces;

namespace Atom.Mvp.Wpf.Views
{
    public class PresenterLog : PresenterLogBase
    {
        private readonly Core.Listener.IServiceListening _serviceListening;

        public PresenterLog(IViewLog view, Core.Listener.IServiceListening serviceListening)
            : base(view)
        {
            _serviceListening = serviceListening;
            // Subscribing before reading the backlog means lines logged from here on are not
            // missed.
            _serviceListening.LogAdded += TraceAdded;

            foreach (var log in _serviceListening.ReadOldLogs())
            {
                Logs.Add(ParseLogMessage(log));
            }
        }

        private void TraceAdded(object sender, Core.EventArguments.EventArgsOneParameter<string> e)
        {
            AddTraceToLogView(e.Arg);
        }
    }
}
