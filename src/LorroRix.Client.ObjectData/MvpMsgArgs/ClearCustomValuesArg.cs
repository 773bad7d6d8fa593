/*
 * Immutable message argument for clearing custom values. It carries a clear-all flag, the ids of
 * the affected columns and the ids of the values to remove. Both collections are stored as the
 * same references that were passed in.
 */
using System.Collections.Generic;

namespace LorroRix.Client.ObjectData.MvpMsgArgs
{
    public struct ClearCustomValuesArg
    {
        public ClearCustomValuesArg(bool clearAll, IList<long> columnIdsToRemove, long[] valuesIdsToRemove)
        {
            ClearAll = clearAll;
            ColumnIdsToRemove = columnIdsToRemove;
            ValuesIdsToRemove = valuesIdsToRemove;
        }

        public bool ClearAll { get; private set; }

        public IList<long> ColumnIdsToRemove { get; private set; }

        public long[] ValuesIdsToRemove { get; private set; }

    }
}
