namespace LorroRix.Client.View
{
    public partial class ViewLeaderBoard
    {
        /// <summary>
        /// The grid can be exported once the view is loaded (laid out and rendered).
        /// </summary>
        private bool _isContentRendered => this.IsLoaded;
    }
}
