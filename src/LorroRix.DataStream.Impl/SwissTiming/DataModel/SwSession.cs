/*
 * Maps the SESS element describing a session: competition, meeting, session and track names, and a
 * start time kept as raw text with a parsed epoch-millisecond view.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

using Atom.Core;

using LorroRix.ObjectData;

namespace LorroRix.DataStream.Impl.SwissTiming.DataModel
{
    [XmlType(TypeName = "SESS")]
    public sealed class SwSession
    {
        #region [Properties]

        public string Competition { get; set; }

        public string Meeting { get; set; }

        public string Session { get; set; }

        public string Track { get; set; }

        [XmlElement(ElementName = "StartTime")]
        public string StartTimeString { get; set; }

        /// <summary>
        /// Exact dd.MM.yyyy HH:mm:ss.fff parse in invariant culture, converted to Unix epoch
        /// milliseconds; a missing, malformed or DateTime.MinValue value gives null.
        /// </summary>
        [XmlIgnore]
        public long? StartTimeDatetime
        {
            get
            {
                if (DateTime.TryParseExact(this.StartTimeString, "dd.MM.yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime startDate) && startDate != DateTime.MinValue)
                {
                    return startDate.ConvertDateTimeToLongUnixEpochMilliseconde();
                }

                return null;
            }
        }

        #endregion [Properties]

        #region [Methods]

        /// <summary>
        /// Joins Session, Track, Meeting and Competition with '#' in that order, with null parts as
        /// empty text; for example "R", "T", "M", "C" gives "R#T#M#C", and all null gives "###".
        /// </summary>
        public string GetExternalId()
        {
            return $"{this.Session ?? string.Empty}#{this.Track ?? string.Empty}#{this.Meeting ?? string.Empty}{"#"}{this.Competition ?? string.Empty}";
        }

        #endregion [Methods]
    }
}
