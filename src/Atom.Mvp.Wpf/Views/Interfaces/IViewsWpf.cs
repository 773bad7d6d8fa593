using Atom.Mvp.Wpf.Controls;

namespace Atom.Mvp.Wpf.Views.Interfaces
{
    /// <summary>
    /// The main view: it holds the dock control the view factory docks views into.
    /// </summary>
    public interface IViewMainBaseWpf : IViewBaseWpf
    {
        AtomDockDx AtomDockManager { get; }
    }

    public interface IViewSplashScreen : IViewBaseWpf
    {
    }

    public interface IViewLoadingScreen : IViewBaseWpf
    {
    }

    public interface IViewAbout : IViewBaseWpf
    {
    }

    public interface IViewLog : IViewBaseWpf
    {
        /// <summary>
        /// Scrolls the log list to the given entry.
        /// </summary>
        void MoveToItem(object item);
    }

    public interface IViewNotification : IViewBaseWpf
    {
        /// <summary>
        /// Brings the notification pane to the front.
        /// </summary>
        void SetVisible();
    }

    public interface IViewObjectEditor : IViewBaseWpf
    {
    }

    /// <summary>
    /// The licence dialog; AppStarter hands it its check and close callbacks.
    /// </summary>
    public interface IViewSecurity : IViewBaseWpf, IViewWithCallback
    {
    }
}
