/*
 * Translates timing feed codes into the application's time, speed and race-item enums. The flag
 * table is fixed at construction. The intermediate and speed tables are rebuilt by
 * CreateInterAndSpeedMapping from sector and speed-trap counts, and GetPassingType only recognizes
 * those codes after that call. All four dictionaries are created comparing keys ignoring case.
 */
using LorroRix.DataStream.Impl.SwissTiming.DataModel;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.DataStream.Impl.SwissTiming
{
    public class SwissTimingMappingTables
    {
        #region Ctor
        public SwissTimingMappingTables()
        {
            MapSpeed = new Dictionary<string, SpeedType>(StringComparer.InvariantCultureIgnoreCase);
            MapTime = new Dictionary<string, TimeType>(StringComparer.InvariantCultureIgnoreCase);
            MapDriverProviderId = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            // Space, underscore and joined spellings of the same flag text each get a key so any
            // of them resolves to one item.
            MapRaceItem = new Dictionary<string, ItemType>(StringComparer.InvariantCultureIgnoreCase)
            {
                {"GREEN",ItemType.GreenFlag},
                {"RED",ItemType.RedFlag},
                {"YELLOW",ItemType.YellowFlag},
                {"FULL YELLOW",ItemType.FullCourseYellow},
                {"FULL_YELLOW",ItemType.FullCourseYellow},
                {"FULL COURSE YELLOW",ItemType.FullCourseYellow},
                {"FULL_COURSE_YELLOW",ItemType.FullCourseYellow},
                {"FCY",ItemType.FullCourseYellow},
                {"SAFETY",ItemType.SafetyCar},
                {"SAFETYCAR",ItemType.SafetyCar},
                {"SAFETY CAR",ItemType.SafetyCar},
                {"SAFETY_CAR",ItemType.SafetyCar},
                {"SLOW",ItemType.SlowZone},
                {"SLOWZONE",ItemType.SlowZone},
                {"SLOW_ZONE",ItemType.SlowZone},
                {"NONE",ItemType.Not_Defined},
                {"CHEQUERED",ItemType.CheckeredFlag},
                {"FINISH",ItemType.CheckeredFlag},
            };
        }
        #endregion

        #region Properties
        public Dictionary<string, SpeedType> MapSpeed { get; private set; }
        public Dictionary<string, TimeType> MapTime { get; private set; }
        public Dictionary<string, ItemType> MapRaceItem { get; private set; }
        /// <summary>
        /// Unlike the others this has a public setter, so a replacement dictionary keeps whatever
        /// comparer it was built with.
        /// </summary>
        public Dictionary<string, string> MapDriverProviderId { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Clears both tables before rebuilding, so each call replaces the previous layout; counts
        /// of zero or below leave them empty. Offsets from I1 and V1 assume those enum members run
        /// consecutively.
        /// </summary>
        public void CreateInterAndSpeedMapping(int nbSector, int nbSpeed)
        {
            MapSpeed.Clear();
            MapTime.Clear();

            int startSpeedIdx = (int)SpeedType.V1;

            int startTimeIdx = (int)TimeType.I1;

            for (int i = 1; i <= nbSector; i++)
            {
                var val = (TimeType)(startTimeIdx + i - 1);
                // The key is the enum name itself, so nbSector 3 gives keys I1, I2 and I3.
                MapTime[$"{val.ToString()}"] = val;
            }

            for (int i = 1; i <= nbSpeed; i++)
            {
                var val = (SpeedType)(startSpeedIdx + i - 1);
                // Speed traps are coded with S in the feed: V1 is stored under key S1, V2 under
                // S2.
                MapSpeed[$"{val.ToString().Replace("V", "S")}"] = val;
            }
        }

        /// <summary>
        /// The fixed codes PO, PI and F are matched case-sensitively by the switch. Other codes go
        /// through the case-insensitive tables, intermediates before speeds. A speed code returns
        /// Not_Defined as its time type, so callers tell the two apart by which half is set.
        /// </summary>
        public (TimeType Type, SpeedType Speed) GetPassingType(string typeCode)
        {
            if (string.IsNullOrWhiteSpace(typeCode)) return (TimeType.Not_Defined, default(SpeedType));
            switch (typeCode)
            {
                case "PO": return (TimeType.OUT, default(SpeedType));          // Pit Out
                case "PI": return (TimeType.IN, default(SpeedType));         // Pit In
                case "F": return (TimeType.FL, default(SpeedType));

                default:
                    if (MapTime.TryGetValue(typeCode, out var intermediateType))
                        return (intermediateType, default(SpeedType));    // Intermediate

                    if (MapSpeed.TryGetValue(typeCode, out var speedType))
                        return (TimeType.Not_Defined, speedType);      // Speed
                    break;
            }

            return (TimeType.Not_Defined, default(SpeedType));
        }

        public ItemType GetRaceItem(string item)
        {
            if (string.IsNullOrEmpty(item)) return ItemType.Not_Defined;

            var res = ItemType.Not_Defined;
            // An exact match on the trimmed text wins first. After that comes a substring scan with
            // the longest keys first, so text containing several keys matches the longest one it
            // contains. For example, "FULL YELLOW" would be caught exactly, but "YELLOW FLAG"
            // falls through to the scan.
            if (MapRaceItem.TryGetValue(item.Trim(), out res))
                return res;

            // Example: "SAFETY CAR DEPLOYED" fails the exact lookup and contains no longer key, so
            // SAFETY CAR (10 characters) matches before SAFETYCAR or SAFETY are tried.
            foreach (var keyValuePair in MapRaceItem.OrderByDescending(kv => kv.Key.Length))
            {
                if (item.Contains(keyValuePair.Key, StringComparison.InvariantCultureIgnoreCase))
                {
                    return keyValuePair.Value;
                }
            }

            // After the failed TryGetValue, res holds default(ItemType), which is what comes back
            // when no key appears in the text.
            return res;
        }
        #endregion
    }
}
