/*
 * Values for drawing one competitor on a track map: identity, a sector time, start and end points
 * as doubles, a class ID and a utility-vehicle flag.
 */
namespace LorroRix.DataStream.Impl.TslTiming.DataModel
{
    public class MapAnimate
    {
        public int    CompetitorID    { get; set; }
        public string StartNumber     { get; set; }
        public string Name            { get; set; }
        public int    SectorTime      { get; set; }
        public double StartPointPer   { get; set; }
        public double EndPointPer     { get; set; }
        public int    ClassID         { get; set; }
        public bool   UtilityVehicle  { get; set; }
    }
}
