/*
 * Trace listener that adds itself to Trace.Listeners when constructed. It keeps up to MaxLogs of
 * the latest lines that pass ShouldFilter and raises LogAdded for each line it keeps.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using Atom.Core.EventArguments;

namespace Atom.Core.Listener
{
    /// <summary>
    /// Trace listener that keeps the last lines written to the trace and raises LogAdded for each.
    /// </summary>
    public class QueueTraceListener : TraceListener, IServiceListening
    {
        private const int MaxLogs = 1000;
        private readonly ConcurrentQueue<string> _logs = new ConcurrentQueue<string>();

        public QueueTraceListener()
        {
            Trace.Listeners.Add(this);
        }

        public Func<string, bool> ShouldFilter { get; set; }

        public event EventHandler<EventArgsOneParameter<string>> LogAdded;

        public IEnumerable<string> ReadOldLogs() => _logs.ToArray();

        /// <summary>
        /// Each Write counts as a full line, so partial writes become separate entries.
        /// </summary>
        public override void Write(string message) => WriteLine(message);

        public override void WriteLine(string message)
        {
            if (string.IsNullOrEmpty(message) || (ShouldFilter != null && !ShouldFilter(message)))
                return;

            _logs.Enqueue(message);
            // Drops the oldest lines until at most MaxLogs remain, e.g. the 1001st line removes
            // the first.
            while (_logs.Count > MaxLogs && _logs.TryDequeue(out _))
            {
            }
            // Raised synchronously after the line is queued, so a handler calling ReadOldLogs
            // already sees it.
            LogAdded?.Invoke(this, new EventArgsOneParameter<string>(message));
        }
    }
}
