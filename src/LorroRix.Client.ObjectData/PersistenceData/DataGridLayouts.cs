/*
 * A list of grid layouts whose Clone copies each element, so edits to a copy's layouts do not
 * reach the original.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.Client.ObjectData.PersistenceData
{
    [System.Serializable]
    public class DataGridLayouts : List<DataGridLayout>, ICloneable
    {
        public object Clone()
        {
            DataGridLayouts retVal = new DataGridLayouts();

            // Each item must be non-null, since its Clone is called.
            retVal.AddRange(System.Linq.Enumerable.Select<DataGridLayout, DataGridLayout>(this, (item) => (DataGridLayout)item.Clone()));

            return retVal;
        }
    }
}
