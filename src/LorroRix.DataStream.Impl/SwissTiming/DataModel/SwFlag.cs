/*
 * Maps one FLAG element with its timestamp and its raw flag type, level and index codes.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

using Atom.Core;

using LorroRix.ObjectData;

namespace LorroRix.DataStream.Impl.SwissTiming.DataModel
{
    [XmlType(TypeName = "FLAG")]
    public sealed class SwFlag
    {
        #region [Properties]

        public Guid ID { get; set; }

        [XmlElement(ElementName = "DT")]
        public string PassingDateTimeString { get; set; }

        /// <summary>
        /// Parses DT with the exact pattern dd.MM.yyyy HH:mm:ss.fff in invariant culture and
        /// converts it to Unix epoch milliseconds; a null, malformed or DateTime.MinValue text
        /// gives null.
        /// </summary>
        [XmlIgnore]
        public long? PassingDatetime
        {
            get
            {
                if (DateTime.TryParseExact(this.PassingDateTimeString, "dd.MM.yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime passingDateTime) && passingDateTime != DateTime.MinValue)
                {
                    return passingDateTime.ConvertDateTimeToLongUnixEpochMilliseconde();
                }

                return null;
            }
        }

        /// <summary>
        /// FL, LV and FI are kept as the raw strings from the feed, with no parsing.
        /// </summary>
        [XmlElement(ElementName = "FL")]
        public string FlagType { get; set; }

        [XmlElement(ElementName = "LV")]
        public string FlagLevel { get; set; }

        [XmlElement(ElementName = "FI")]
        public string FlagIndex { get; set; }

        #endregion [Properties]
    }
}
