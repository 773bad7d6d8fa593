/*
 * Race items view that only loads its XAML and sets its title.
 */
using LorroRix.Client.IView.View;
using LorroRix.Client.View.Base;

namespace LorroRix.Client.View
{
    public partial class ViewRaceItems : ViewWpfDevExpress, IViewRaceItems
    {
        public ViewRaceItems()
        {
            InitializeComponent();
            Title = "Race items";
        }
    }
}
