/*
 * Saves the instant-speeds report settings as a data contract. They cover the reference car name
 * and its switch, the laps to compare, the power-mode and per-car average switches, the filter
 * level and DisAlgorithmEnabled. InstantSpeedCarItemPersistenceData identifies each compared lap
 * by car, session, lap number, lap time id and name. DataContextId names the matching data source
 * builder with a fixed string. Clone returns a new settings object.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LorroRix.Client.ObjectData.Interfaces;

namespace LorroRix.Client.ObjectData.PersistenceData.Reports
{
    [System.Serializable]
    [DataContract]
    public class InstantSpeedsDataContextPersistenceData : DataContextPersistenceDataBase
    {
        public InstantSpeedsDataContextPersistenceData()
            : base()
        {

        }


        [DataMember(Order = 1)]
        public string RefCarName { get; set; }

        [DataMember(Order = 2)]
        public bool IsRefCarEnabled { get; set; }

        [DataMember(Order = 3)]
        public List<InstantSpeedCarItemPersistenceData> InstantSpeedCarsToComapre { get; set; }

        [DataMember(Order = 4)]
        public bool IsPowerModesEnabled { get; set; }

        [DataMember(Order = 5)]
        public int FilterLevel { get; set; }

        /// <summary>
        /// Orders 6 and 7 are not taken. DataContract ordering only needs increasing numbers, so
        /// gaps are allowed.
        /// </summary>
        [DataMember(Order = 8)]
        public bool DisAlgorithmEnabled { get; set; }

        [DataMember(Order = 9)]
        public bool IsSpeedAverageByCarsEnabled { get; set; }


        /// <summary>
        /// Fixed string returned by every instance, whatever its contents.
        /// </summary>
        public override string DataContextId => "InstantSpeedsDataSourceBuilder";

        public override object Clone()
        {
            // The compare list is copied into a new list, but its items are shared objects, so
            // editing an item in the clone also changes it in the original. A null list stays
            // null.
            return new InstantSpeedsDataContextPersistenceData()
            {
                RefCarName = this.RefCarName,
                IsRefCarEnabled = this.IsRefCarEnabled,
                InstantSpeedCarsToComapre = this.InstantSpeedCarsToComapre != null ? new List<InstantSpeedCarItemPersistenceData>(this.InstantSpeedCarsToComapre) : null,
                IsPowerModesEnabled = this.IsPowerModesEnabled,
                FilterLevel = this.FilterLevel,
                DisAlgorithmEnabled = this.DisAlgorithmEnabled,
                IsSpeedAverageByCarsEnabled = this.IsSpeedAverageByCarsEnabled,
            };
        }
    }

    /// <summary>
    /// One compared lap, with its fields serialized in orders 1 to 5.
    /// </summary>
    [System.Serializable]
    [DataContract]
    public class InstantSpeedCarItemPersistenceData
    {
        [DataMember(Order = 1)]
        public long CarId { get; set; }
        [DataMember(Order = 2)]
        public long SessionId { get; set; }
        [DataMember(Order = 3)]
        public int LapNumber { get; set; }
        [DataMember(Order = 4)]
        public long LapTimeId { get; set; }
        [DataMember(Order = 5)]
        public string Name { get; set; }
    }
}
