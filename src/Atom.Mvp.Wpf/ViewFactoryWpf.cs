using DevExpress.Xpf.Layout.Core;
using Atom.Core;
using Atom.Mvp.Factory;
using Atom.Mvp.Wpf.Views;
using System.Windows;

namespace Atom.Mvp.Wpf
{
    /// <summary>
    /// View Factory for WPF applications
    /// </summary>
    public class ViewFactoryWpf : ViewFactoryWin
    {
        /// <summary>
        /// Required by MVP backbone
        /// </summary>
        private const string SuffixSeparatorConstWpf = "_";

        /// <summary>
        /// Main window of the application
        /// </summary>
        private System.Windows.Window _mainWindow = null;

        /// <summary>
        /// Main window of the WPF application
        /// </summary>
        public System.Windows.Window MainWindow => _mainWindow;
        /// <summary>
        /// Separator between the viewName and the identifier, useful if you use the
        /// template 'menuId_viewName'.
        /// </summary>
        public override string SuffixSeparator => SuffixSeparatorConstWpf;

        /// <summary>
        /// Allow to override LayoutManager
        /// </summary>
        public ViewFactoryWpf() : base() { LayoutManager = new LayoutManagerWpf(this); }

        /// <summary>
        /// Set the main window
        /// </summary>
        /// <param name="mainWindow">Main window of the WPF application</param>
        public void SetMainWindow(System.Windows.Window mainWindow)
        {
            // This must be set before any view with CenterOwner renders, since RenderWindow uses
            // it as the owner.
            _mainWindow = mainWindow;
        }

        /// <summary>
        /// Specialize the dispatcher invocation
        /// </summary>
        /// <param name="doWork"></param>
        protected override void DoInGuiThread(GuiThreadTask doWork)
        {
            // The work runs synchronously, marshaled to the UI thread through the dispatcher when
            // the caller is on another thread.
            var dispatcher = _mainWindow?.Dispatcher ?? Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                doWork();
            else
                dispatcher.Invoke(() => doWork());
        }
    }
}
