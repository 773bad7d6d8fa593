using System;
using System.Collections.Generic;
using LorroRix.DataStream.Impl.TslTiming.DataModel;
using LorroRix.StaticData;

namespace LorroRix.DataStream.Impl.TslTiming
{
    /// <summary>
    /// Maps the TSL feed's sector ids, session states and classes to internal types. Sectors and
    /// speed traps take their slot from their start point along the lap.
    /// </summary>
    public class TslTimingMappingTables
    {
        private readonly SortedDictionary<double, int> _sectorsPosition = new();
        private readonly SortedDictionary<double, int> _speedTrapPosition = new();

        /// <summary>
        /// "Green" (running) asks for the race start; finished states end the session.
        /// </summary>
        private readonly Dictionary<string, ItemType> _mapRaceItem = new(StringComparer.InvariantCultureIgnoreCase)
        {
            { "Green", ItemType.GreenFlag },
            { "Active", ItemType.GreenFlag },
            { "Yellow", ItemType.YellowFlag },
            { "FCY", ItemType.FullCourseYellow },
            { "Red", ItemType.RedFlag },
            { "Finished", ItemType.RaceFinished },
            { "Complete", ItemType.RaceFinished },
        };

        /// <summary>Sector id to intermediate time type.</summary>
        public Dictionary<int, TimeType> MapTime { get; } = new();

        /// <summary>Speed trap id to speed type.</summary>
        public Dictionary<int, SpeedType> MapSpeed { get; } = new();

        public void CreateIntermediatesMapping(IEnumerable<TrackSector> sectors)
        {
            _sectorsPosition.Clear();
            _speedTrapPosition.Clear();
            MapTime.Clear();
            MapSpeed.Clear();
            foreach (var sector in sectors ?? [])
            {
                AddSectorMapping(sector);
            }
        }

        /// <summary>
        /// Returns true when the sector was not mapped yet. Slots follow the start points, so one
        /// insert can move later sectors: traps at 100 and 300 are V1 and V2, one added at 200 makes
        /// the one at 300 V3.
        /// </summary>
        public bool AddSectorMapping(TrackSector sector)
        {
            if (sector == null || sector.ID <= 0 || MapTime.ContainsKey(sector.ID) || MapSpeed.ContainsKey(sector.ID))
            {
                return false;
            }

            var positions = sector.IsSpeedTrap ? _speedTrapPosition : _sectorsPosition;
            if (!positions.TryAdd(sector.StartPoint, sector.ID))
            {
                return false;
            }

            int i = 0;
            foreach (int id in positions.Values)
            {
                if (sector.IsSpeedTrap)
                {
                    MapSpeed[id] = SpeedType.V1 + i++;
                }
                else
                {
                    MapTime[id] = TimeType.I1 + i++;
                }
            }
            return true;
        }

        /// <summary>
        /// Nothing to keep: a car's category is built from the class names its classification
        /// carries.
        /// </summary>
        public void CreateOrUpdateCarCategoryMapping(IEnumerable<Classes> classes)
        {
        }

        /// <summary>Unknown or empty states give ItemType.Not_Defined.</summary>
        public ItemType GetRaceItem(string state)
        {
            return !string.IsNullOrWhiteSpace(state) && _mapRaceItem.TryGetValue(state, out ItemType itemType) ? itemType : ItemType.Not_Defined;
        }
    }
}
