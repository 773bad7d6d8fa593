/*
 * Splash-screen view that lets the presenter set its image and window size, hosted in a DevExpress
 * DXWindow.
 */
using System;
using Atom.Mvp.Wpf.Views;
using Atom.Mvp.Wpf.Views.Interfaces;
using DevExpress.Xpf.Core;

namespace Atom.Mvp.Wpf.Views
{
    /// <summary>
    /// Interaction logic for ViewSplashScreen.xaml
    /// </summary>
    public partial class ViewSplashScreen : ViewBaseWpf, IViewSplashScreen
    {
        public ViewSplashScreen()
        {
            InitializeComponent();

        }

        public void SetMainImage(string path)
        {
            // The path must form an absolute URI, since the Uri constructor throws for relative
            // strings; the bitmap is stored under the MainImange resource key.
            Resources["MainImange"] = new System.Windows.Media.Imaging.BitmapImage(new Uri(path));
        }


        public void SetSize(double width, double height)
        {
            Height = height;
            Width = width;
        }

        protected override System.Windows.Window WindowFactory()
        {
            return new DevExpress.Xpf.Core.DXWindow();
        }
    }
}
