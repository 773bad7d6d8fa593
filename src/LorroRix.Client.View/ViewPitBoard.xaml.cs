using LorroRix.Client.IView.View;
using LorroRix.Client.View.Base;

namespace LorroRix.Client.View
{
    /// <summary>
    /// Pit board control: the preset shown, the board commands and the automatic modes.
    /// </summary>
    public partial class ViewPitBoard : ViewWpfDevExpress, IViewPitBoard
    {
        public ViewPitBoard()
        {
            InitializeComponent();
            Title = "Pit board";
        }
    }
}
