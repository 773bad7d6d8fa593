/*
 * Root FILE document of a results batch, collecting the RES rows that repeat under it.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LorroRix.DataStream.Impl.SwissTiming.DataModel
{
    [XmlRoot(ElementName = "FILE")]
    public sealed class SwResultList
    {
        #region [Properties]
        [XmlElement(ElementName = "RES")]
        public List<SwResult> Results { get; set; }
        #endregion [Properties]
    }
}
