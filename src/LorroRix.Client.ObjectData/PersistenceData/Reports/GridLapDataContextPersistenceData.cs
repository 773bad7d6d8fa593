/*
 * Persistence marker for the grid lap data context; it carries no settings beyond its constant
 * DataContextId.
 */
using System.Runtime.Serialization;

namespace LorroRix.Client.ObjectData.PersistenceData.Reports
{
    [Serializable]
    [DataContract]
    public class GridLapDataContextPersistenceData : DataContextPersistenceDataBase
    {
        public GridLapDataContextPersistenceData()
        {
        }

        public override string DataContextId => "GridLapDataSourceBuilder";

        /// <summary>
        /// No state exists, so a new instance is an exact copy.
        /// </summary>
        public override object Clone()
        {
            return new GridLapDataContextPersistenceData();
        }
    }
}
