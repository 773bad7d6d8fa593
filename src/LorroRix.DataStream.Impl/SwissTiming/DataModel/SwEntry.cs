/*
 * Maps one ENTR element: one car, with its number, model, class, team and up to four drivers.
 */
using System.Xml.Serialization;

using Atom.Core;

using LorroRix.ObjectData;

namespace LorroRix.DataStream.Impl.SwissTiming.DataModel
{
    [XmlType(TypeName = "ENTR")]
    public sealed class SwEntry
    {
        #region [Properties]

        /// <summary>
        /// The feed's Bib element is read into CarNumber; the other properties use their own names
        /// as element names.
        /// </summary>
        [XmlElement(ElementName = "Bib")]
        public string CarNumber { get; set; }

        public string Car { get; set; }

        public string Class { get; set; }

        /// <summary>
        /// Four fixed driver slots; a slot whose element is absent stays null.
        /// </summary>
        public SwDriver Driver1 { get; set; }
        public SwDriver Driver2 { get; set; }
        public SwDriver Driver3 { get; set; }
        public SwDriver Driver4 { get; set; }

        public string Team { get; set; }

        #endregion [Properties]
    }
}
