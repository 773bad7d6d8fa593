/*
 * Loading view hosted in a borderless DXWindow; the view itself is also set to have no window
 * chrome.
 */
using System.Windows;
using Atom.Mvp.Wpf.Views.Interfaces;

namespace Atom.Mvp.Wpf.Views
{
    public partial class ViewLoadingScreen : ViewBaseWpf, IViewLoadingScreen
    {
        public ViewLoadingScreen()
        {
            InitializeComponent();
            WindowStyle = WindowStyle.None;
        }

        protected override Window WindowFactory()
        {
            return new DevExpress.Xpf.Core.DXWindow { WindowStyle = WindowStyle.None };
        }
    }
}
