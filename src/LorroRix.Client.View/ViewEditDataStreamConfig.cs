/*
 * Code-behind for a data stream settings editor built on a property grid. The info button hands
 * work to the presenter, and grid sorting goes through a shared helper that orders properties by
 * an attribute.
 */
using System.Threading.Tasks;

using DevExpress.Xpf.PropertyGrid;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.View.Base;
using LorroRix.Client.View.Helpers;

namespace LorroRix.Client.View;
public partial class ViewEditDataStreamConfig : ViewWpfDevExpress, IViewEditDataStreamConfig
{
    public ViewEditDataStreamConfig()
    {
        InitializeComponent();
    }
    private void Button_Info_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        this.propertyGrid.Focus();
        this.propertyGrid.ShowEditor(false);
        IPresenterEditDataStreamConfig presenter = this.Presenter as IPresenterEditDataStreamConfig;
        // Runs on a thread-pool thread so the UI thread stays responsive while the presenter
        // gathers information.
        Task.Run(() => presenter.GetMoreInformation());
    }
    private void OnSortMethod(object sender, PropertyGridSortingEventArgs e)
    {
        PropertyGridExMethods.SortByOrderAttribute(this.propertyGrid, e);
    }
}
