/*
 * Code-behind for an event editor whose property grid opens with its expandable rows open.
 */
using DevExpress.Xpf.PropertyGrid;
using LorroRix.Client.IView.View;
using LorroRix.Client.View.Base;

namespace LorroRix.Client.View;
public partial class ViewEditEvent : ViewWpfDevExpress, IViewEditEvent
{
    public ViewEditEvent()
    {
        InitializeComponent();
    }
    private void OnPropertyGridCustomExpand(object sender, CustomExpandEventArgs e)
    {
        // Expansion is forced only during initialization, so the user's later expand or collapse
        // actions are kept.
        if (e != null && e.IsInitializing == true)
        {
            e.IsExpanded = true;
        }
    }
}
