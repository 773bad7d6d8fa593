using System;

namespace Atom.Mvp
{
    public class NotificationItem
    {
        private DateTime _date;

        private NotificationLevel _level;

        private string _msg;

        private string _title;

        private string _source;
        
        private string _msgDetail;

        /// <summary>
        /// Source of the notifications raised by the client model.
        /// </summary>
        public const string Src_ClientModel = "LorroRixClientModel";

        /// <summary>
        /// All fields keep their defaults; Date is DateTime.MinValue until it is set.
        /// </summary>
        public NotificationItem()
            : base()
        {
        }

        /// <summary>
        /// The level of the notification
        /// </summary>
        public enum NotificationLevel
        {
            /// <summary>
            /// Informative Level (Info)
            /// </summary>
            Info,

            /// <summary>
            /// Debug Level
            /// </summary>
            Debug,

            /// <summary>
            /// Warning
            /// </summary>
            Warn,

            /// <summary>
            /// Fatal or Error level
            /// </summary>
            Error
        }

        public DateTime Date { get { return _date; } set { _date = value; } }

        public NotificationLevel Level { get { return _level; } set { _level = value; } }

        public string Message { get { return _msg; } set { _msg = value; } }

        public string Title { get { return _title; } set { _title = value; } }

        public string NotificationSource { get { return _source; } set { _source = value; } }

        public string MessageDetail { get { return _msgDetail; } set { _msgDetail = value; } }

        public static NotificationLevel ConvertToLevel(string levelString)
        {
            // This throws on null. Matching ignores case, "FATAL" maps to Error, and any other text,
            // including "INFO", maps to Info.
            levelString = levelString.ToUpperInvariant();
            switch (levelString)
            {
                case "ERROR":
                case "FATAL":
                    return NotificationLevel.Error;
                case "WARN":
                    return NotificationLevel.Warn;
                case "DEBUG":
                    return NotificationLevel.Debug;
                default:
                    break;

            }

            return NotificationLevel.Info;
        }

        public override string ToString()
        {
            // The output is semicolon separated: title;date;level;message. Date uses the current
            // culture, and a null Message leaves the last field empty.
            return (((Title ?? string.Empty) + ";") + Date.ToString() + ";") + Level.ToString() + ";" + Message;
        }
    }
}
