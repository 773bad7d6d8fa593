/*
 * Plain data for drawing trajectories on the map: each TrajectoryValue pairs a GPS point with
 * speed, distance and power, and MapTrajectoryViewModel groups these values under a name, a lap
 * label, a color string and visibility and selection flags.
 */
using System.Collections.Generic;
using Atom.Core;

namespace LorroRix.Client.ObjectData.ViewModel
{
    public struct TrajectoryValue
    {
        public CoordonneeGps CoordGps { get; set; }
        public double Speed { get; set; }
        public double Distance { get; set; }
        public double Power { get; set; }
    }

    public class MapTrajectoryViewModel
    {
        public IEnumerable<TrajectoryValue> Values { get; set; }
        public string Name { get; set; }
        public string CarSessionLap { get; set; }
        public string Color { get; set; }
        public bool IsVisible { get; set; }
        public bool IsSelected { get; set; }
    }
}
