/*
 * Root FILE document of an entry list, holding one SESS session and the ENTR entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LorroRix.DataStream.Impl.SwissTiming.DataModel
{
    [XmlRoot(ElementName = "FILE")]
    public sealed class SwEntryList
    {
        #region [Properties]

        [XmlElement(ElementName = "SESS")]
        public SwSession Session { get; set; }

        /// <summary>
        /// The ENTR elements repeat directly under FILE, with no wrapping list element.
        /// </summary>
        [XmlElement(ElementName = "ENTR")]
        public List<SwEntry> Entry { get; set; }

        #endregion [Properties]
    }
}
