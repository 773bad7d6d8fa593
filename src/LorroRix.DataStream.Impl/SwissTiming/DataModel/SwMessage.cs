/*
 * Maps one MSGE element: a timestamped message text and its message type code.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

using Atom.Core;

using LorroRix.ObjectData;

namespace LorroRix.DataStream.Impl.SwissTiming.DataModel
{
    [XmlType(TypeName = "MSGE")]
    public sealed class SwMessage
    {
        #region [Properties]

        public Guid ID { get; set; }

        [XmlElement(ElementName = "DT")]
        public string PassingDateTimeString { get; set; }

        /// <summary>
        /// Same rule as the other timestamps: exact dd.MM.yyyy HH:mm:ss.fff parse, then epoch
        /// milliseconds, or null when the text is missing, malformed or DateTime.MinValue.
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
        /// ME and MT are kept as raw strings.
        /// </summary>
        [XmlElement(ElementName = "ME")]
        public string MessageText { get; set; }

        [XmlElement(ElementName = "MT")]
        public string MessageType { get; set; }

        #endregion [Properties]
    }
}
