/*
 * Maps one RES standings row; Bib is read into CarNumber and the other elements use the property
 * names, with absent elements left null in the nullable numbers.
 */
using System.Xml.Serialization;

using LorroRix.ObjectData;

namespace LorroRix.DataStream.Impl.SwissTiming.DataModel
{
    [XmlType(TypeName = "RES")]
    public sealed class SwResult
    {
        [XmlElement(ElementName = "Bib")]
        public string CarNumber { get; set; }

        public int? Rank { get; set; }

        public int? Pos { get; set; }

        public int? StartPos { get; set; }

        public int? Laps { get; set; }

        public double? Time { get; set; }

        public double? BestTime { get; set; }

        public int? BestLap { get; set; }

        public double? LastTime { get; set; }

        public int? LastLap { get; set; }

        public double? Gap { get; set; }

        public double? Diff { get; set; }
    }
}
