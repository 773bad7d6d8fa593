/*
 * Log view hosted in a DXWindow; MoveToItem scrolls the list box to a newly added entry.
 */
using System.Windows;
using Atom.Mvp.Wpf.Views.Interfaces;
using DevExpress.Xpf.Core;

namespace Atom.Mvp.Wpf.Views
{

    public partial class ViewLog : ViewBaseWpf, IViewLog
    {
        public ViewLog()
        {
            InitializeComponent();
        }

        public void MoveToItem(object item)
        {
            if (lbox.Items != null)
            {
                lbox.ScrollIntoView(item);
            }
        }

        protected override Window WindowFactory()
        {
            return new DXWindow();
        }
    }
}
