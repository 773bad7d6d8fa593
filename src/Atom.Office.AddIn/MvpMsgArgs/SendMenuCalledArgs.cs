/*
 * Message argument carrying the call item for one menu call.
 */
using Atom.Office.AddIn.DataManager;

namespace Atom.Office.AddIn.MvpMsgArgs
{
    public class SendMenuCalledArgs
    {
        public SendMenuCalledArgs(CallItem callItem)
        {
            CallItem = callItem;
        }

        public CallItem CallItem { get; }
    }
}
