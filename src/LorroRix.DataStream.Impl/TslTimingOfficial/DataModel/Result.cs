/*
 * One result row per competitor and session. It holds position, laps, the three fastest laps with
 * speeds and lap numbers, gaps, pit data and penalties. Every field is nullable, so missing data
 * stays null.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class Result
    {
        public long? CompetitorID { get; set; }
        public long? SessionID { get; set; }
        public bool? Deleted { get; set; }
        public int? Position { get; set; }
        public int? PIC { get; set; }
        public int? Laps { get; set; }
        public long? LastLapPassingTime { get; set; }
        public long? LastLapTime { get; set; }
        public double? LastLapAvgSpeed { get; set; }
        public long? FastLapTime { get; set; }
        public double? FastLapAvgSpeed { get; set; }
        public int? FastLapNumber { get; set; }
        /// <summary>
        /// The second and third fastest laps repeat the same group of time, average speed and lap
        /// number used for the fastest lap.
        /// </summary>
        public long? SecondFastLapTime { get; set; }
        public double? SecondFastLapAvgSpeed { get; set; }
        public int? SecondFastLapNumber { get; set; }
        public long? ThirdFastLapTime { get; set; }
        public double? ThirdFastLapAvgSpeed { get; set; }
        public int? ThirdFastLapNumber { get; set; }
        public long? Gap { get; set; }
        public long? Diff { get; set; }
        public long? TeamAggregateTime { get; set; }
        public long? RacingTime { get; set; }
        public int? PitStops { get; set; }
        public bool? InPit { get; set; }
        public string Status { get; set; }
        public int? PositionChange { get; set; }
        /// <summary>
        /// Penalties mix types: FastLapPenalty and RaceTimePenalty are long times, while LapPenalty
        /// and PositionPenalty are int counts.
        /// </summary>
        public long? FastLapPenalty { get; set; }
        public int? LapPenalty { get; set; }
        public int? PositionPenalty { get; set; }
        public long? RaceTimePenalty { get; set; }
    }
}
