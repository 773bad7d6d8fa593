/*
 * Media control view with no code of its own beyond loading its XAML and naming its title.
 */
using LorroRix.Client.IView.View;
using LorroRix.Client.View.Base;

namespace LorroRix.Client.View
{
    public partial class ViewMediaControl : ViewWpfDevExpress, IViewMediaControl
    {
        public ViewMediaControl()
        {
            InitializeComponent();
            Title = "Media control";
        }
    }
}
