/*
 * Declares the view for choosing instant-speed cars, with no behaviour beyond building its
 * components.
 */
using LorroRix.Client.IView.View;
using LorroRix.Client.View.Base;

namespace LorroRix.Client.View
{
    public partial class ViewSelectInstantSpeedCars : ViewWpfDevExpress, IViewSelectInstantSpeedCars
    {
        public ViewSelectInstantSpeedCars()
        {
            InitializeComponent();
        }
    }
}
