/*
 * Holds one driver's country, first, last and short names and id as plain strings filled by XML
 * deserialization.
 */
using System.Xml.Serialization;

namespace LorroRix.DataStream.Impl.SwissTiming.DataModel
{
    public sealed class SwDriver
    {
        #region [Properties]

        public string Country { get; set; }

        public string First { get; set; }

        public string Last { get; set; }

        public string Short { get; set; }

        public string Id { get; set; }

        /// <summary>
        /// True only when all five fields are null, empty or whitespace, so a driver slot with no
        /// data reads as empty rather than as a real driver.
        /// </summary>
        public bool IsEmpty => string.IsNullOrWhiteSpace(this.Country) &&
                               string.IsNullOrWhiteSpace(this.First) &&
                               string.IsNullOrWhiteSpace(this.Last) &&
                               string.IsNullOrWhiteSpace(this.Short) &&
                               string.IsNullOrWhiteSpace(this.Id);

        #endregion [Properties]
    }
}
