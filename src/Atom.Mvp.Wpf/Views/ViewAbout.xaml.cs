/*
 * About view whose window factory supplies a DXWindow as the hosting window.
 */
using Atom.Mvp.Wpf.Views.Interfaces;
using DevExpress.Xpf.Core;
using System.Windows;

namespace Atom.Mvp.Wpf.Views
{
    public partial class ViewAbout : ViewBaseWpf, IViewAbout
    {
        public ViewAbout()
        {
            InitializeComponent();
        }

        protected override Window WindowFactory()
        {
            return new DXWindow();
        }
    }
}
