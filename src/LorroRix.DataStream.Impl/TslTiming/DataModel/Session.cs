/*
 * Session header read by Json.NET from "updateSession" messages in the replayer. An update is
 * applied only while no session is held, or for the held ID before its stored state maps to
 * RaceFinished; each of its TrackSectors is then passed to ConvertToSector. Nullable members stay
 * null when the message omits them, and the replayer relies on that for ActualStart.
 */
using System;

namespace LorroRix.DataStream.Impl.TslTiming.DataModel
{
    public class Session
    {
        public int     ID                  { get; set; }
        public string  Name                { get; set; }
        public string  Type                { get; set; }
        public string  State               { get; set; }
        public string  PlannedStart        { get; set; }
        /// <summary>
        /// When an update lacks this, the replayer copies the held value, which is already
        /// converted; a new value goes through ConvertPassing once.
        /// </summary>
        public long?   ActualStart         { get; set; }
        public long?   LengthTime          { get; set; }
        public int?    LengthLaps          { get; set; }
        public string  WeatherConditions   { get; set; }
        public string  TrackConditions     { get; set; }
        public string  TrackName           { get; set; }
        public string  TrackDisplayName    { get; set; }
        public double? TrackLength         { get; set; }
        public int?    MinLapTime          { get; set; }
        public string  Units               { get; set; }
        public long?   TimeRemaining       { get; set; }
        public string  LapsRemaining       { get; set; }
        public string  FastLapTime         { get; set; }
        public int?    FastLapCompetitorID { get; set; }
        public string  Series              { get; set; }
        public bool    IsGrouped           { get; set; }
        public bool    IsRaceContinuation  { get; set; }
        public string  SortMethod          { get; set; }
        public long?   UTCOffset           { get; set; }
        public bool    StopClockWhenRed    { get; set; }
        public TrackSector[] TrackSectors  { get; set; }
    }
}
