/*
 * Represents one named, saved grid layout identified by a Guid, with its state kept as raw bytes.
 * Update merges in another layout with the same Id, and Clone makes a separate copy.
 */
using System;

using Atom.Core;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    [System.Serializable]
    public class DataGridLayout : ICloneable
    {
        private Guid _id;
        private string _name;
        private byte[] _data;

        public DataGridLayout() { }

        public Guid Id
        {
            get => _id;
            set => _id = value;
        }

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public byte[] Data
        {
            get => _data;
            set => _data = value;
        }

        /// <summary>
        /// Returns true only when the incoming layout has the same Id and its bytes differ. A name
        /// change alone is applied but returns false. A null argument or a different Id changes
        /// nothing.
        /// </summary>
        public bool Update(DataGridLayout dataGridLayout)
        {
            bool retVal = false;

            if ((dataGridLayout != null) && (dataGridLayout.Id == _id))
            {
                if (_name != dataGridLayout._name)
                    Name = dataGridLayout.Name;

                retVal = !ArrayHelper.ArraysEqual(_data, dataGridLayout._data);

                if (retVal)
                    Data = dataGridLayout.Data;
            }

            return retVal;
        }

        /// <summary>
        /// The byte array is copied, so changing the clone's Data contents leaves this layout
        /// untouched; the name is shared, since strings are immutable.
        /// </summary>
        public object Clone() => new DataGridLayout { _id = _id, _name = _name?.Clone() as string, _data = _data != null ? (byte[])_data.Clone() : null };
    }
}
