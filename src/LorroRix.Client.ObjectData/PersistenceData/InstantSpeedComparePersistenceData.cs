/*
 * Persists the settings of an instant speed comparison: a reference car, the cars to compare, a
 * filter level, and switches for speed sources, power modes and averaging. Clone copies every
 * property; the car list is copied into a new list, but its items are shared with the original.
 * SelectedInstantSpeedCarItem is a separate plain record that identifies a lap by ids, with a
 * name.
 */
using System.Collections.Generic;

using Atom.Core.Persistence;
using LorroRix.Client.ObjectData.PersistenceData.Reports;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class InstantSpeedComparePersistenceData : AtomPersistenceData
    {
        public string RefCarName { get; set; }

        public bool IsRefCarEnabled { get; set; }

        /// <summary>
        /// Null unless set; Clone keeps a null list null.
        /// </summary>
        public List<InstantSpeedCarItemPersistenceData> InstantSpeedCarsToComapre { get; set; }

        public bool IsPowerModesEnabled { get; set; }

        /// <summary>
        /// Starts at 0 here, unlike the speed export settings, whose filter level starts at 3.
        /// </summary>
        public int FilterLevel { get; set; }

        public bool DisSpeedEnabled { get; set; }

        public bool RawSpeedEnabled { get; set; }

        public bool DisAlgorithmEnabled { get; set; }

        public bool IsSpeedAverageByCarsEnabled { get; set; }

        public bool ShowAllCarsForSpeedAverageEnabled { get; set; }
        

        public override object Clone() => new InstantSpeedComparePersistenceData()
        {
            RefCarName = RefCarName, IsRefCarEnabled = IsRefCarEnabled, InstantSpeedCarsToComapre = InstantSpeedCarsToComapre != null ? new List<InstantSpeedCarItemPersistenceData>(InstantSpeedCarsToComapre) : null, IsPowerModesEnabled = IsPowerModesEnabled,
            FilterLevel = FilterLevel, DisSpeedEnabled = DisSpeedEnabled, RawSpeedEnabled = RawSpeedEnabled, DisAlgorithmEnabled = DisAlgorithmEnabled,
            IsSpeedAverageByCarsEnabled = IsSpeedAverageByCarsEnabled, ShowAllCarsForSpeedAverageEnabled = ShowAllCarsForSpeedAverageEnabled
        };
    }
    /// <summary>
    /// Identifies one chosen lap by car, session, lap number and lap time id, with a name for
    /// display.
    /// </summary>
    public class SelectedInstantSpeedCarItem
    {
        public long CarId { get; set; }

        public long SessionId { get; set; }

        public int LapNumber { get; set; }

        public long LapTimeId { get; set; }

        public string Name { get; set; }
    }
}
