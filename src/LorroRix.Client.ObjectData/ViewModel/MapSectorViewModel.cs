/*
 * Plain data holder for one track sector on the map: its GPS outline, name, section type, start
 * and end colors as strings, start and end distances, and visibility, with no change notification.
 */
using System.Collections.Generic;
using Atom.Core;
using LorroRix.StaticData;

namespace LorroRix.Client.ObjectData.ViewModel
{
    public class MapSectorViewModel
    {
        public IEnumerable<CoordonneeGps> CoordGps { get; set; }
        public string SectorName { get; set; }
        public TrackSectionType SectorType { get; set; }
        public string SectorStartColor { get; set; }
        public string SectorEndColor { get; set; }
        public double SectorDistanceStart { get; set; }
        public double SectorDistanceEnd { get; set; }
        public bool IsVisible { get; set; }
    }
}
