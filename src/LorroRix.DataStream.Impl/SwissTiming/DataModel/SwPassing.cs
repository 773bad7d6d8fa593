/*
 * Maps one PASS element: one car crossing a timing point. Every numeric field is kept as the raw
 * string read from XML, and a typed property beside it parses that string on each read. A blank or
 * unparsable string reads as null. Setting a typed property writes back an invariant-culture
 * string, and null clears it.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

using Atom.Core;

using LorroRix.ObjectData;

namespace LorroRix.DataStream.Impl.SwissTiming.DataModel
{
    [XmlType(TypeName = "PASS")]
    public sealed class SwPassing
    {
        #region [Properties]

        public Guid ID { get; set; }

        [XmlElement(ElementName = "DT")]
        public string DateTimePassingString { get; set; }

        /// <summary>
        /// Exact dd.MM.yyyy HH:mm:ss.fff parse of DT to epoch milliseconds; a null, malformed or
        /// DateTime.MinValue text gives null.
        /// </summary>
        [XmlIgnore]
        public long? PassingDatetime
        {
            get
            {
                if (DateTime.TryParseExact(this.DateTimePassingString, "dd.MM.yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime passingDateTime) && passingDateTime != DateTime.MinValue)
                {
                    return passingDateTime.ConvertDateTimeToLongUnixEpochMilliseconde();
                }

                return null;
            }
        }

        [XmlElement(ElementName = "BB")]
        public string CarNumber { get; set; }

        [XmlElement(ElementName = "IT")]
        public string SectorTimeString { get; set; }

        /// <summary>
        /// The getter accepts whole numbers only: "83456" reads as 83456.0, while "83.4" fails
        /// int.TryParse and reads as null.
        /// </summary>
        [XmlIgnore]
        public double? SectorTime
        {
            get
            {
                int? st = string.IsNullOrWhiteSpace(this.SectorTimeString) || !int.TryParse(this.SectorTimeString, out int s) ? null : s;

                return st == null ? null : st.Value;
            }
            set { this.SectorTimeString = value == null ? null : value.Value.ToString(CultureInfo.InvariantCulture); }
        }

        [XmlElement(ElementName = "LP")]
        public string LapNumberString { get; set; }

        /// <summary>
        /// Parsed with int.TryParse in the current culture, so surrounding whitespace and a sign
        /// are accepted; "12" gives 12 and "x" gives null.
        /// </summary>
        [XmlIgnore]
        public int? LapNumber
        {
            get
            {
                return string.IsNullOrWhiteSpace(this.LapNumberString) || !int.TryParse(this.LapNumberString, out int ln) ? null : ln;
            }
            set { this.LapNumberString = value == null ? null : value.Value.ToString(CultureInfo.InvariantCulture); }
        }

        [XmlElement(ElementName = "LT")]
        public string LapTimeString { get; set; }

        /// <summary>
        /// AllowDecimalPoint alone permits only digits and a dot, so "95.123" gives 95.123, while
        /// "-1.5", "1,234" or text with spaces gives null.
        /// </summary>
        [XmlIgnore]
        public double? LapTime
        {
            get
            {
                return string.IsNullOrWhiteSpace(this.LapTimeString) || !double.TryParse(this.LapTimeString, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double lt) ? null : lt;
            }
            set { this.LapTimeString = value == null ? null : value.Value.ToString(CultureInfo.InvariantCulture); }
        }

        [XmlElement(ElementName = "ST")]
        public string SectorName { get; set; }

        [XmlElement(ElementName = "VE")]
        public string VelocityString { get; set; }

        /// <summary>
        /// Same parse as LapTime: digits with an optional dot, invariant culture, anything else
        /// null.
        /// </summary>
        [XmlIgnore]
        public double? Velocity
        {
            get
            {
                return string.IsNullOrWhiteSpace(this.VelocityString) || !double.TryParse(this.VelocityString, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double v) ? null : v;
            }
            set { this.VelocityString = value == null ? null : value.Value.ToString(CultureInfo.InvariantCulture); }
        }

        [XmlElement(ElementName = "DR")]
        public string DriverIndexString { get; set; }

        /// <summary>
        /// Integer parse like LapNumber; blank or invalid text reads as null.
        /// </summary>
        [XmlIgnore]
        public int? DriverIndex
        {
            get
            {
                return string.IsNullOrWhiteSpace(this.DriverIndexString) || !int.TryParse(this.DriverIndexString, out int di) ? null : di;
            }
            set { this.DriverIndexString = value == null ? null : value.Value.ToString(CultureInfo.InvariantCulture); }
        }

        #endregion [Properties]

        /// <summary>
        /// Missing raw values print as -1 or -1.0, and a missing sector name prints as empty, so
        /// every field slot always appears in the text.
        /// </summary>
        public override string ToString()
        {
            return $"Car {this.CarNumber} - ID {this.ID} - DT {this.DateTimePassingString} - LP {this.LapNumberString ?? "-1"} - LT {this.LapTimeString ?? "-1.0"} - IT {this.SectorTimeString ?? "-1.0"} - VE {this.VelocityString ?? "-1.0"} -ST {this.SectorName ?? string.Empty} - DR {this.DriverIndexString ?? "-1"}";
        }
    }
}
