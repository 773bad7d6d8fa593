/*
 * Message argument naming the selected item for an instant-speed refresh and saying whether power
 * modes are visible.
 */
namespace LorroRix.Client.ObjectData.MvpMsgArgs
{
    public struct InstantSpeedRefreshArgs
    {
        public InstantSpeedRefreshArgs(string selectedItem, bool isPowerModeVisible)
        {
            SelectedItem = selectedItem;
            IsPowerModeVisible = isPowerModeVisible;
        }

        public string SelectedItem { get; private set; }

        /// <summary>
        /// Unlike SelectedItem, this has a public setter.
        /// </summary>
        public bool IsPowerModeVisible { get; set; }
    }
}
