/*
 * Persistence marker for the grid stint data context; it stores no settings and exposes only a
 * constant DataContextId.
 */
using System.Runtime.Serialization;

namespace LorroRix.Client.ObjectData.PersistenceData.Reports
{
    [Serializable]
    [DataContract]
    public class GridStintDataContextPersistenceData : DataContextPersistenceDataBase
    {
        public GridStintDataContextPersistenceData()
        {
        }

        public override string DataContextId => "GridStintDataSourceBuilder";

        /// <summary>
        /// A stateless type clones by creating a new instance.
        /// </summary>
        public override object Clone()
        {
            return new GridStintDataContextPersistenceData();
        }
    }
}
