/*
 * Result row for one competitor, read by Json.NET from an "updateResult" message in the replayer
 * and handed to HandleClassification. The temporary fifo also buffers these rows under the ID as
 * text and ignores IDs of zero or below. Json.NET fills properties by matching JSON keys to these
 * names, so renaming one silently leaves it at its default. Lap times, gaps and session bests are
 * kept as the feed's text rather than parsed numbers, while RaceTime is a long.
 */
namespace LorroRix.DataStream.Impl.TslTiming.DataModel
{
    public class Classification
    {
        /// <summary>
        /// Null when the message carries no lap history array, so readers must check before
        /// iterating.
        /// </summary>
        public LapHistory    [] LapHistory       { get; set; }
        public int                ID              { get; set; }
        public string             StartNumber     { get; set; }
        public string             Name            { get; set; }
        public string             Status          { get; set; }

        public int                Pos             { get; set; }
        public int                PosShift        { get; set; }

        public bool               InPits          { get; set; }

        public string             LastLapTime     { get; set; }
        public int                LastSectorID    { get; set; }
        public int                Laps            { get; set; }

        public string             CurrentSessionBest { get; set; }
        public string             PrevSessionBest    { get; set; }

        public string             Vehicle         { get; set; }
        public string             PrimaryClass    { get; set; }
        public string             SubClass        { get; set; }

        public long               RaceTime        { get; set; }
        public string             Gap             { get; set; }
        public string             Diff            { get; set; }

        public bool               PersonalBestTime{ get; set; }

        public bool               HasPenalties    { get; set; }
        public int                RaceTimePenalty { get; set; }
        public int                PositionPenalty { get; set; }
        public int                LapPenalty      { get; set; }
        public int                FastLapPenalty  { get; set; }

        public int                PitStops        { get; set; }

        public Classification()
        {

        }
    }
}
