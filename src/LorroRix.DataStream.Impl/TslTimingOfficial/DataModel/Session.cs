/*
 * A session's schedule, track, length, fast laps, classes and nested group sessions, mostly as
 * nullable fields. Two members are JsonIgnore and never come from the payload. ServerUtcOffset
 * must be set before ActualStartUtcMilliseconds is read. IsValide judges the session with the
 * shared mapping tables.
 */
using Newtonsoft.Json;
using LorroRix.StaticData;
using System;

namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    public class Session
    {
        public long? ID { get; set; }
        public bool? Deleted { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }

        public string State { get; set; }

        public long? PlannedStart { get; set; }
        public long? ActualStart { get; set; }

        /// <summary>
        /// Defaults to 0, in which case the UTC value is just ActualStart divided by 1,000 with no
        /// shift.
        /// </summary>
        [JsonIgnore]
        public long ServerUtcOffset { get; set; } = 0;

        /// <summary>
        /// ActualStart time in us, divided by 1,000 and minus ServerUtcOffset to become a utc time in milliseconds.
        /// </summary>
        [JsonIgnore]
        public long ActualStartUtcMilliseconds
        {
            get
            {
                if (!ActualStart.HasValue)
                {
                    return 0;
                }
                // Integer division truncates: ActualStart 5_000_999 with ServerUtcOffset 2_000
                // gives 5_000 - 2_000 = 3_000. Without ActualStart the result is 0, whatever the
                // offset.
                return (ActualStart.Value / 1_000) - ServerUtcOffset;
            }
        }

        public int? LengthLaps { get; set; }
        public long? LengthTime { get; set; }
        public string Series { get; set; }
        public string WeatherConditions { get; set; }
        public string TrackConditions { get; set; }
        public string TrackName { get; set; }
        public string TrackDisplayName { get; set; }
        public double? TrackLength { get; set; }
        public long? MinLapTime { get; set; }
        public string PreferredTeamNameFormat { get; set; }

        public string Units { get; set; }
        public bool? StopClockWhenRed { get; set; }

        public long? TimeRemaining { get; set; }

        public string ClassificationSorting { get; set; }

        public int? LapsRemaining { get; set; }
        public long? FastLapTime { get; set; }
        public long? FastLapCompetitorID { get; set; }
        public bool? IsGrouped { get; set; }
        public string GroupType { get; set; }

        public long? GroupFastLapTime { get; set; }

        public long? GroupFastLapCompetitorID { get; set; }
        public Class[] Classes { get; set; }
        /// <summary>
        /// GroupSessions nests this same type, so a group session can carry its own classes and
        /// further groups.
        /// </summary>
        public Session[] GroupSessions { get; set; }

        public bool? FCYSpeedsMonitored { get; set; }
        public double? FCYMaxSpeed { get; set; }
        public string FCYSpeedMonitorRange { get; set; }
        public string FCYSpeedDisplayUnits { get; set; }
        public bool? TouringEnabled { get; set; }
        public double? TouringLimitPercent { get; set; }
        public string TouringMonitorRange { get; set; }

        public bool IsValide(TslTimingOfficialMappingTables mappingTables)
        {
            // A session is invalid when ID is missing or not positive, when Deleted is true, or
            // when a non-empty State maps to ItemType.Not_Defined. An empty State, or one absent
            // from MapRaceItem, leaves it valid. mappingTables is read only when State is
            // non-empty.
            if (!ID.HasValue
                || !(ID.Value > 0)
                || (Deleted.HasValue && Deleted.Value)
                || ((!string.IsNullOrEmpty(State) && mappingTables.MapRaceItem.TryGetValue(State, out var s) && s == ItemType.Not_Defined)))
            {
                return false;
            }

            return true;
        }
    }
}
