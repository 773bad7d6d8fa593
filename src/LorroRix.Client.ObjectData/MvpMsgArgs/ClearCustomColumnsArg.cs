/*
 * Immutable message argument that carries a clear-all flag and the ids of the custom columns to
 * remove.
 */
namespace LorroRix.Client.ObjectData.MvpMsgArgs
{
    public struct ClearCustomColumnsArg
    {
        public ClearCustomColumnsArg(bool clearAll, long[] columnIdsToRemove)
        {
            ClearAll = clearAll;
            ColumnIdsToRemove = columnIdsToRemove;
        }

        public bool ClearAll { get; private set; }

        public long[] ColumnIdsToRemove { get; private set; }

    }
}
