/*
 * Holds saved grid layouts keyed by a string and produces separate copies of them.
 */
using System;

using Atom.Core;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    public class DataGridConfig : ICloneable
    {
        private SerializableDictionary<string, DataGridLayouts> _dataGridLayouts;

        public DataGridConfig() { }

        public SerializableDictionary<string, DataGridLayouts> DataGridLayouts
        {
            get => _dataGridLayouts;
            set => _dataGridLayouts = value;
        }

        /// <summary>
        /// Copies through the dictionary's own Clone; if the dictionary is null or Clone returns
        /// another type, the copy gets a new empty dictionary, so the clone never holds null.
        /// </summary>
        public object Clone() => new DataGridConfig { _dataGridLayouts = _dataGridLayouts?.Clone() as SerializableDictionary<string, DataGridLayouts> ?? new SerializableDictionary<string, DataGridLayouts>() };
    }
}
