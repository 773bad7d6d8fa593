/*
 * Defines a log entry and a base presenter that turns raw log lines into entries and appends them
 * to a bound collection on the view's thread. Lines arriving from any thread are parsed in
 * ParseLogMessage, then queued through the dispatcher to AddLog, which adds the item and asks the
 * view to scroll to it.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;
using System.Windows.Threading;
using Atom.Mvp.Wpf.Views.Interfaces;

namespace Atom.Mvp.Wpf.Views
{
    public class LogItem
    {
        public LogItem()
        {

        }

        /// <summary>
        /// A new LogItem has the default DateTime, level Info (the enum's first value) and a null
        /// message.
        /// </summary>
        private DateTime _date;

        public DateTime Date
        {
            get { return _date; }
            set { _date = value; }
        }

        private LogLevel _level;

        public LogLevel Level
        {
            get { return _level; }
            set { _level = value; }
        }

        private string _message;

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        /// <summary>
        /// Matching ignores case. TRACE maps to Debug, CRITICAL and FATAL to Error, and any other
        /// text, including INFO, maps to Info. A null string throws.
        /// </summary>
        public static LogLevel ConvertToLevel(string levelString)
        {
            var levelUpper = levelString.ToUpperInvariant();
            switch (levelUpper)
            {
                case "DEBUG":
                case "TRACE":
                    return LogLevel.Debug;

                case "WARN":
                case "WARNING":
                    return LogLevel.Warn;

                case "ERROR":
                case "CRITICAL":
                case "FATAL":
                    return LogLevel.Error;

                default:
                    return LogLevel.Info;
            }
        }

        public enum LogLevel
        {
            /// <summary>
            /// Info comes first, so it is the default level of any new LogItem.
            /// </summary>
            Info,
            Debug,
            Warn,
            Error,
        }

        public override string ToString()
        {
            // Uses the current culture for the date.
            return Date.ToString() + " " + Level.ToString() + " " + Message;
        }
    }
    public class PresenterLogBase : PresenterBaseWpf<IViewLog>
    {
        private readonly ObservableCollection<LogItem> _logs = new ObservableCollection<LogItem>();

        private ICommand _cmdClearLogs;

        public PresenterLogBase(IViewLog view)
            : base(view)
        {
            // meme si _logs est readonly il ne peux etre bind sur la vue avant le premier appel de view.Refresh dans la base
            _logs = new ObservableCollection<LogItem>();
        }

        public ObservableCollection<LogItem> Logs
        {
            get { return _logs; }
        }

        public ICommand CmdClearLogs
        {
            get
            {
                // Created once on first read and reused.
                return _cmdClearLogs ?? (_cmdClearLogs = new RelayCommand(args => { _logs?.Clear(); }));
            }
        }
        /// <summary>
        /// Shaped as a DispatcherOperationCallback, so it must return an object; null is always
        /// returned. A non-LogItem argument fails the cast and is dropped.
        /// </summary>
        protected object AddLog(object newLog)
        {
            try
            {
                _logs.Add((LogItem)newLog);
                View?.MoveToItem(newLog);

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected LogItem ParseLogMessage(string message)
        {
            var logItem = new LogItem();

            // une ligne de log au format date;niveau;message
            var strs = message.Split(';');
            // Semicolon format only when there are exactly three fields, so a message holding a
            // ';' falls through to the colon format.
            if (strs.Length == 3)
            {
                DateTime date;
                try
                {
                    date = DateTime.Parse(strs[0], CultureInfo.InvariantCulture);
                }
                catch (ArgumentNullException)
                {
                    // An unparsable date returns an empty item: default date, Info and no message.
                    return logItem;
                }
                catch (FormatException)
                {
                    return logItem;
                }

                var levelStr = strs[1];
                var msg = strs[2];

                logItem.Date = date;
                logItem.Level = LogItem.ConvertToLevel(levelStr);
                logItem.Message = msg;

            }
            else
            {
                // une ligne de log au format source:niveau:message
                strs = message.Split(':');
                // Example: "Db:warn: pool full" gives Warn and "pool full", dated now;
                // "Svc:ERROR:wait: 5s" has four fields and is kept whole as Info.
                if (strs.Length == 3)
                {
                    var levelStr = strs[1].Trim();
                    var msg = strs[2].Trim();

                    logItem = new LogItem();
                    logItem.Date = DateTime.Now;
                    logItem.Level = LogItem.ConvertToLevel(levelStr);
                    logItem.Message = msg;
                }
                else
                {
                    logItem = new LogItem();
                    logItem.Date = DateTime.Now;
                    logItem.Level = LogItem.LogLevel.Info;
                    logItem.Message = message;
                }
            }

            return logItem;
        }

        protected void AddTraceToLogView(string log)
        {
            var item = ParseLogMessage(log);
            // Parsing runs on the caller's thread; only the add runs on the UI thread, at
            // Background priority. With no view the line is dropped.
            View?.ViewDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(AddLog), item);
        }
    }
}
