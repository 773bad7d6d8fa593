/*
 * Code-behind for the GPS position editor window, which only loads its XAML layout on top of the
 * base view.
 */
using LorroRix.Client.IView.View;
using LorroRix.Client.View.Base;

namespace LorroRix.Client.View;

/// <summary>
/// Interaction logic for ViewEditGpsPosition.xaml
/// </summary>
public partial class ViewEditGpsPosition : ViewWpfDevExpress, IViewEditGpsPosition
{
    public ViewEditGpsPosition()
    {
        this.InitializeComponent();
    }
}
