/*
 * Base view for the main window: it creates its window on demand, closes all docked panes before
 * closing, and shuts the application down when disposed.
 */
using System.Windows;
using Atom.Mvp.Wpf.Controls;

namespace Atom.Mvp.Wpf.Views
{
    /// <summary>
    /// Base pour une form principale en WPF
    /// </summary>
    public class ViewMainBaseWpf : ViewBaseWpf
    {
        /// <summary>
        /// Constructeur
        /// </summary>
        public ViewMainBaseWpf()
        {
            
        }

        public Window GetWindow()
        {
            // Creates the window on first request and returns the same one afterwards.
            if (ViewWindow == null)
            {
                CreateWindow();
            }

            return ViewWindow;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Disposing the main view ends the whole application.
            Application.Current.Shutdown();
        }

        protected override object CloseViewDelegate(object arg)
        {
            ((AtomDockDx)((Presenter).ViewManager.DockPanel)).CloseAllPane();
            // Panes are closed first, while the dock panel still exists.
            base.CloseViewDelegate(arg);
            return null;
        }
    }
}
