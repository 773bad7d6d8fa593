using System;
using System.Collections.Generic;
using LorroRix.StaticData;
using LorroRix.DataStream.Impl.TslTimingOfficial.DataModel;

namespace LorroRix.DataStream.Impl.TslTimingOfficial
{
    /// <summary>
    /// Holds lookup tables from feed values to internal types, and the ordered start points of
    /// sectors and speed traps that decide each one's slot number.
    /// </summary>
    public class TslTimingOfficialMappingTables
    {
        /// <summary>
        /// Key is the start point along the lap and value is the sector ID, so iterating walks
        /// sectors in track order.
        /// </summary>
        SortedDictionary<double, long> _sectorsPosition;
        SortedDictionary<double, long> _speedTrapPosition;

        /// <summary>
        /// Construct <see cref="TslTimingOfficialMappingTables"/> instance.
        /// </summary>
        public TslTimingOfficialMappingTables()
        {
            _sectorsPosition = new SortedDictionary<double, long>();
            _speedTrapPosition = new SortedDictionary<double, long>();
            MapSpeed = new Dictionary<long, SpeedType>();
            MapTime = new Dictionary<long, TimeType>();
            MapDriverProviderId = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            MapCurrentDriver = new Dictionary<long, long?>();
            // The keys compare without regard to case, so "green" and "GREEN" both resolve.
            MapRaceItem = new Dictionary<string, ItemType>(StringComparer.InvariantCultureIgnoreCase) {
                { "Green", ItemType.GreenFlag },
                { "Red", ItemType.RedFlag },
                { "Yellow", ItemType.YellowFlag },
                { "FCY", ItemType.FullCourseYellow },
                { "Active", ItemType.ActiveSession },
                { "Pending", ItemType.PendingSession },
                { "Finished", ItemType.CheckeredFlag },
                { "Complete", ItemType.RaceFinished },
            };
            SessionType= new Dictionary<string, StaticData.SessionType>(StringComparer.InvariantCultureIgnoreCase) {
                { "Qual", StaticData.SessionType.Qualification },
                { "Race", StaticData.SessionType.Race },
            };
            // The "...Down" entries map to Not_Defined, so a withdrawn flag is recognised but
            // gives no status.
            FlagType = new Dictionary<string, ItemType>(StringComparer.InvariantCultureIgnoreCase) {
                { "Green", ItemType.GreenFlag },
                { "Red", ItemType.RedFlag },
                { "Yellow", ItemType.YellowFlag },
                { "FCY", ItemType.FullCourseYellow },
                { "YellowDown", ItemType.Not_Defined },
                { "FCYDown", ItemType.Not_Defined },
                { "RedDown", ItemType.Not_Defined },
                { "Finish", ItemType.CheckeredFlag },
            };
        }

        /// <summary>
        /// Collection containing Speed type and the Provider ID.
        /// </summary>
        /// <remarks>
        /// The Key is the Provider ID and the value is the speed.
        /// </remarks>
        public Dictionary<long, SpeedType> MapSpeed
        {
            get;
            private set;
        }

        /// <summary>
        /// Collection containing Time type and the Provider ID.
        /// </summary>
        /// <remarks>
        /// The Key is the Provider ID and the value is the time imformation.
        /// </remarks>
        public Dictionary<long, TimeType> MapTime
        {
            get;
            private set;
        }

        /// <summary>
        /// Collection containg Race Item and provider ID.
        /// </summary>
        /// <remarks>
        /// The Key is the provider ID and the value is the race item information.
        /// </remarks>
        public Dictionary<string, ItemType> MapRaceItem
        {
            get;
            private set;
        }

        /// <summary>
        /// Collection containing Driver and provider id
        /// </summary>
        public Dictionary<string, string> MapDriverProviderId
        {
            get;
            set;
        }

        /// <summary>
        /// Collection containing SessionType and Provider ID
        /// </summary>
        public Dictionary<string, SessionType> SessionType
        {
            get;
            private set;
        }

        /// <summary>
        /// Collection containing Flag information and provider id
        /// </summary>
        public Dictionary<string, ItemType> FlagType
        {
            get;
            private set;
        }

        /// <summary>
        /// Collection containing ID of current driver for the competitor
        /// </summary>
        public Dictionary<long, long?> MapCurrentDriver
        {
            get;
            set;
        }

        /// <summary>
        /// Add or update da sector or speed trap item
        /// </summary>
        /// <param name="sector">Sector to be inseted or updated.</param>
        public void AddSectorOrSpeed(Sector sector)
        {
            // A sector with no ID or no start point cannot be placed in order, so it is ignored.
            if (sector == null || sector.ID == null || sector.StartPoint == null)
                return;

            SortedDictionary<double, long> sectorOrSpeed=null;
            var isSpeedTrap = sector.IsSpeedTrap ?? false;
            sectorOrSpeed = isSpeedTrap ? _speedTrapPosition : _sectorsPosition;

            // -1.0 means nothing to remove; this holds only while real start points are never
            // negative.
            var keyToRemove = -1.0;

            // An ID already stored at the same start point needs no change, so the method returns
            // early; at a new point the old entry is removed before the add.
            foreach (var item in sectorOrSpeed)
            {
                if (item.Value == sector.ID.Value)
                {
                    if (item.Key != sector.StartPoint.Value)
                    {
                        keyToRemove = item.Key;
                        break;
                    }
                    else
                        return;
                }
            }

            if (keyToRemove > -1.0)
                sectorOrSpeed.Remove(keyToRemove);

            // Add throws if another ID already sits at this start point, since the keys must be
            // unique.
            sectorOrSpeed.Add(sector.StartPoint.Value, sector.ID.Value);

            // The whole map is rebuilt because one insert can shift the slot of every later item.
            // For example, traps at 100 and 300 are Speed1 and Speed2, and adding one at 200 makes
            // the one at 300 Speed3.
            if (isSpeedTrap)
            {
                MapSpeed.Clear();
                SpeedType speedType = SpeedType.V1;
                var i = 0;
                foreach (var item in sectorOrSpeed)
                {
                    // This relies on the enum members after Speed1 being consecutive; more traps
                    // than members give values with no name.
                    MapSpeed[item.Value] = speedType + i++;
                }
            }
            else
            {
                MapTime.Clear();
                TimeType timeType = TimeType.I1;
                var i = 0;
                foreach (var item in sectorOrSpeed)
                {
                    MapTime[item.Value] = timeType + i++;
                }
            }
        }
    }
}
