/*
 * Describes one speed curve for comparison: speed samples along distance with their GPS
 * coordinates, the lap and car they belong to, a colour, a visibility flag and the processed
 * SpeedCurve. The data type separates ordinary curves from per-car averages and also forms part of
 * the item's key.
 */
using LorroRix.Client.ObjectData.Interfaces;
using System.Collections.Generic;

namespace LorroRix.Client.ObjectData.Entities
{
    public struct InstantSpeedValue
    {
        public double Distance { get; set; }

        public double Value { get; set; }

        public Atom.Core.CoordonneeGps CoordGps { get; set; }
    }


    public class InstantSpeedItem : IKeyItem
    {
        /// <summary>
        /// Concatenates the type name and the lap time id with no separator, so AvgSpeedByCar with
        /// id 42 gives "AvgSpeedByCar42". Items of the same type and lap time id share a key.
        /// </summary>
        public string Key => $"{DataType.ToString()}{LaptimeId}";

        public string Name { get; set; }

        public string CarSessionLap { get; set; }

        public long LaptimeId { get; set; }

        public InstantSpeedDataType DataType { get; set; }

        public string CarColor { get; set; }

        public List<InstantSpeedValue> Data { get; set; }

        public SpeedCurve SpeedCurve { get; set; }

        public long CarId { get; set; }

        /// <summary>The curve is shown (trajectory and charts).</summary>
        public bool IsVisible { get; set; } = true;

        /// <summary>The curve is a per-car average, shown on its own when averages are on.</summary>
        public bool AverageForDisplayEnabled => DataType == InstantSpeedDataType.AvgSpeedByCar;
    }
}
