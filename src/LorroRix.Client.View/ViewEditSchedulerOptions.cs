/*
 * Code-behind for a scheduler options editor. Its property grid opens fully expanded, and every
 * cell edit marks the presenter as having changes.
 */
using DevExpress.Xpf.PropertyGrid;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.View.Base;

namespace LorroRix.Client.View;
public partial class ViewEditSchedulerOptions : ViewWpfDevExpress, IViewEditSchedulerOptions
{
    public ViewEditSchedulerOptions()
    {
        InitializeComponent();
    }
    private void OnPropertyGridCustomExpand(object sender, CustomExpandEventArgs e)
    {
        if (e != null && e.IsInitializing == true)
        {
            e.IsExpanded = true;
        }
    }
    private void OnPropertyGridCellValueChanged(object sender, CellValueChangedEventArgs e)
    {
        // This handler only sets the flag and never resets it.
        if (this.Presenter is IPresenterEditSchedulerOptions presenter)
        {
            presenter.HasChanges = true;
        }
    }
}
