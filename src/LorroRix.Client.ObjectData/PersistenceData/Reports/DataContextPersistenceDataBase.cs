/*
 * Abstract base for report data-context persistence objects; each subclass must supply its own
 * fixed DataContextId string.
 */
using System.Runtime.Serialization;
using Atom.Core.Persistence;

namespace LorroRix.Client.ObjectData.PersistenceData.Reports
{
    [Serializable]
    [DataContract]
    public abstract class DataContextPersistenceDataBase : AtomPersistenceData
    {
        protected DataContextPersistenceDataBase()
        {
        }

        public abstract string DataContextId { get; }
    }
}
