/*
 * Persistence marker for the grid race statistics data context; it holds no settings apart from
 * its fixed DataContextId string.
 */
using System.Runtime.Serialization;

namespace LorroRix.Client.ObjectData.PersistenceData.Reports
{
    [Serializable]
    [DataContract]
    public class GridRaceStatisticsDataContextPersistenceData : DataContextPersistenceDataBase
    {
        public GridRaceStatisticsDataContextPersistenceData()
        {
        }

        public override string DataContextId => "GridRaceStatisticsDataSourceBuilder";

        /// <summary>
        /// There are no fields to copy, so a brand-new instance is the clone.
        /// </summary>
        public override object Clone()
        {
            return new GridRaceStatisticsDataContextPersistenceData();
        }
    }
}
