/*
 * Code-behind for the session editor view, whose only logic is replacing the property grid's
 * sorting with a shared extension helper.
 */
using LorroRix.Client.IView.View;
using LorroRix.Client.View.Base;
using DevExpress.Xpf.PropertyGrid;
using LorroRix.Client.View.Helpers;
using DevExpress.Xpf.Core;

namespace LorroRix.Client.View
{
    public partial class ViewEditSession : ViewWpfDevExpress, IViewEditSession
    {
        public ViewEditSession()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes the grid control and the sort event arguments to
        /// PropertyGridExMethods.SortByOrderAttribute, which decides the order.
        /// </summary>
        private void PropertyGridControl_OnSort(object sender, PropertyGridSortingEventArgs e)
        {
            PropertyGridExMethods.SortByOrderAttribute(PropertyGridControl, e);
        }
    }
}
