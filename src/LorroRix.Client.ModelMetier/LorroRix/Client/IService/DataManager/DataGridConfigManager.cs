/*
 * Keeps data-grid layouts keyed by grid name in an XML-backed store, with every access under the
 * base lock. Reads hand back a clone, or null for an unknown name. Each update replaces or adds an
 * entry, creating the dictionary on first use, then schedules an asynchronous write.
 */
namespace LorroRix.Client.IService.DataManager
{
    using Atom.Core;
    using Atom.Mvp;
    using LorroRix.Client.ObjectData.PersistenceData;

    public class DataGridConfigManager : DataManagerXml<DataGridConfig>, IDataGridConfigManager
    {
        public DataGridConfigManager() : base()
        {
        }

        public DataGridLayouts GetDataGridLayouts(string dataGridName)
        {
            lock (this.Lock)
            {
                // A missing dictionary and an unknown name both return null, so callers cannot
                // tell the two apart.
                if (this.Value.DataGridLayouts != null && this.Value.DataGridLayouts.ContainsKey(dataGridName))
                    return (DataGridLayouts)this.Value.DataGridLayouts[dataGridName].Clone();
                
                return null;
            }
        }

        public void SetDataGridLayouts(string dataGridName, DataGridLayouts dataGridLayouts)
        {
            lock (this.Lock)
            {
                // Replacing an existing entry and adding a new one both store a clone, so
                // later edits by the caller do not change the stored layout.
                if (this.Value.DataGridLayouts != null && this.Value.DataGridLayouts.ContainsKey(dataGridName))
                    this.Value.DataGridLayouts[dataGridName] = (DataGridLayouts)dataGridLayouts.Clone();
                else
                {
                    if (this.Value.DataGridLayouts == null) this.Value.DataGridLayouts = new SerializableDictionary<string, DataGridLayouts>();
                    this.Value.DataGridLayouts.Add(dataGridName, (DataGridLayouts)dataGridLayouts.Clone());
                }

                // A write is scheduled on every call, even when the new layout matches the stored
                // one, unlike the change checks in ConfigClientManager.
                WriteAsynchrone();
            }
        }
    }
}
