/*
 * Code-behind for the server configuration editor view, which supplies a layout panel as its
 * docking content and passes property-grid browse clicks to a shared helper.
 */
using System.Windows;
using Atom.Mvp.Wpf.Controls;
using DevExpress.Xpf.Docking;
using LorroRix.Client.IView.View;
using LorroRix.Client.View.Base;

namespace LorroRix.Client.View
{
    /// <summary>
    /// Interaction logic for ViewEditServerConfig.xaml
    /// </summary>
    public partial class ViewEditServerConfig : ViewWpfDevExpress, IViewEditServerConfig
    {
        public ViewEditServerConfig()
        {
            InitializeComponent();
        }

        #region Base Overrides

        /// <summary>
        /// Each call builds a new DevExpress LayoutPanel as the docking content item for this view.
        /// </summary>
        protected override ContentItem DockContentFactory() => 
            new LayoutPanel();

        /// <summary>
        /// Passes the clicked element on to PropertyGridHelper.BrowseFileOrFolder, so browsing
        /// works the same as in the export view.
        /// </summary>
        private void PropertyGridHelper_OnBrowseClicked(object sender, RoutedEventArgs e)
        {
            PropertyGridHelper.BrowseFileOrFolder(sender);
        }

        #endregion
    }
}
