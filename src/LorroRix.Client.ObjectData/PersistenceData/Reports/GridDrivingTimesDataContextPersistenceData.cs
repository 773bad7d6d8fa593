/*
 * Persistence marker for the grid driving times data context; it stores no settings, only a fixed
 * DataContextId.
 */
using System.Runtime.Serialization;

namespace LorroRix.Client.ObjectData.PersistenceData.Reports
{
    [Serializable]
    [DataContract]
    public class GridDrivingTimesDataContextPersistenceData : DataContextPersistenceDataBase
    {
        public GridDrivingTimesDataContextPersistenceData()
        {
        }

        public override string DataContextId => "GridDrivingTimesDataSourceBuilder";

        /// <summary>
        /// With no fields to copy, a fresh instance is already a complete clone.
        /// </summary>
        public override object Clone()
        {
            return new GridDrivingTimesDataContextPersistenceData();
        }
    }
}
