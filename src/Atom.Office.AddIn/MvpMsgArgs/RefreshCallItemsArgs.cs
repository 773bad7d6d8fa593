/*
 * Message argument carrying the call items whose updaters should run at once instead of waiting
 * for the timer.
 */
using Atom.Office.AddIn.DataManager;
using System.Collections.Generic;

namespace Atom.Office.AddIn.MvpMsgArgs
{
    public class RefreshCallItemsArgs
    {
        public RefreshCallItemsArgs(IEnumerable<CallItem> callItems)
        {
            CallItems = callItems;
        }

        public IEnumerable<CallItem> CallItems { get; }
    }
}
