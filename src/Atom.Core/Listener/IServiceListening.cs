using Atom.Core.EventArguments;

namespace Atom.Core.Listener
{
    /// <summary>
    /// Collects the log lines of the application and hands them to the log views.
    /// </summary>
    public interface IServiceListening
    {
        /// <summary>
        /// Keeps a line when it returns true; null keeps every line.
        /// </summary>
        Func<string, bool> ShouldFilter { get; set; }

        event EventHandler<EventArgsOneParameter<string>> LogAdded;

        /// <summary>
        /// The lines kept so far, oldest first.
        /// </summary>
        IEnumerable<string> ReadOldLogs();
    }
}
