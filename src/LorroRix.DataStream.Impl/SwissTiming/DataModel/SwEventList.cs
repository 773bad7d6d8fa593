/*
 * Root FILE document of a live event batch, where PASS, MSGE and FLAG elements repeat directly
 * under the root and are gathered into the list of matching element name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LorroRix.DataStream.Impl.SwissTiming.DataModel
{
    [XmlRoot(ElementName = "FILE")]
    public sealed class SwEventList
    {
        [XmlElement(ElementName = "PASS")]
        public List<SwPassing> Passings { get; set; }

        [XmlElement(ElementName = "MSGE")]
        public List<SwMessage> Messages { get; set; }

        [XmlElement(ElementName = "FLAG")]
        public List<SwFlag> Flags { get; set; }
    }
}
