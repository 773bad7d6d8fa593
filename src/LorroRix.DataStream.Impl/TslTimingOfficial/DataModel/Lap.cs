/*
 * One lap for a competitor, with nested sector times and speed-trap speeds; all fields are
 * optional.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class Lap
    {
        //All optionals
        public long? CompetitorID { get; set; }
        public long? SessionID { get; set; }
        /// <summary>
        /// In C# a member cannot share its enclosing type's name, so this attribute binds the JSON
        /// field Lap to LapNum.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "Lap")]
        public int? LapNum { get; set; }

        public int? LeadLap { get; set; }
        public long? LapTime { get; set; }
        public double? AvgSpeed { get; set; }
        public long? FastLapTime { get; set; }

        public int? Position { get; set; }

        public long? Gap { get; set; }

        public long? Diff { get; set; }

        public bool? InPit { get; set; }

        public int? PositionChange { get; set; }
        public SectorTime[] SectorTimes { get; set; }
        public SpeedTrapSpeed[] SpeedTrapSpeeds { get; set; }
        public long? PassingTime { get; set; }
    }
}
