/*
 * Message argument carrying whether timed auto update should run or stop.
 */
namespace Atom.Office.AddIn.MvpMsgArgs
{
    public sealed class AutoUpdateConfigChanged
    {
        public AutoUpdateConfigChanged(bool enable)
        {
            AutoUpdateEnabled = enable;
        }

        public bool AutoUpdateEnabled { get; }
    }
}
