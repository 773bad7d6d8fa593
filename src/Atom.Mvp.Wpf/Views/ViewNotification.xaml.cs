/*
 * Brings a notification view into view from any thread by queuing the work on its dispatcher, and
 * supplies a DXWindow when the view needs its own window.
 */
using System;
using System.Windows;
using Atom.Mvp.Wpf.Views.Interfaces;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;

namespace Atom.Mvp.Wpf.Views
{
    public partial class ViewNotification : ViewBaseWpf, IViewNotification
    {
        public ViewNotification() { InitializeComponent(); }

        public void SetVisible()
        {
            // InvokeAsync queues the work on the UI thread and returns at once, so a caller never
            // waits for the content to be shown.
            Dispatcher.InvokeAsync(() =>
            {
                try
                {
                    if(DockableContent != null)
                    {
                        // The width is only raised to 270, never lowered, so wider content keeps
                        // its size.
                        if (((FrameworkElement)DockableContent).MinWidth < 270d)
                            ((FrameworkElement)DockableContent).MinWidth = 270d;

                        // Only an auto-hidden LayoutPanel is activated; other content skips
                        // straight to the visibility check.
                        if (DockableContent is LayoutPanel x && x.IsAutoHidden)
                            x.IsActive = true;

                        if (((UIElement)DockableContent).Visibility != Visibility.Visible)
                            ((UIElement)DockableContent).Visibility = Visibility.Visible;
                    }
                }
                catch(Exception)
                {
                }
            });
        }

        protected override Window WindowFactory() { return new DXWindow(); }
    }
}
