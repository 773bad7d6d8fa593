/*
 * Each show or close helper wraps one presenter call in TryShow, which does nothing for a null
 * presenter and turns any exception from the call into a logged warning. Dialog and modal views
 * get the parent view, while always-on-top views get no parent.
 */
using System;

namespace Atom.Mvp.Factory
{
    /// <summary>
    /// Showing and closing of the presenters' views; a failure is logged and leaves the other views
    /// as they are.
    /// </summary>
    public abstract partial class ViewFactoryWin
    {
        private void TryShowDialog(IPresenter presenter, IView parent) => TryShow(presenter, p => p.ShowView(ViewMode.Dialog, parent));

        private void TryShowModal(IPresenter presenter, IView parent) => TryShow(presenter, p => p.ShowView(ViewMode.Modal, parent));

        private void TryShowAllwaysOnTop(IPresenter presenter) => TryShow(presenter, p => p.ShowView(ViewMode.AllwaysOnTop));

        /// <summary>
        /// Dock content always goes into the factory's DockPanel, and the parent is not passed on.
        /// </summary>
        private void TryShowDockContent(IPresenter presenter, IView parent) => TryShow(presenter, p => p.ShowDockContent(DockPanel));

        private void TryCloseView(IPresenter presenter) => TryShow(presenter, p => p.CloseView());

        private void TryShow(IPresenter presenter, Action<IPresenter> action)
        {
            // A null presenter is skipped quietly, with nothing logged.
            if (presenter is null)
                return;
            try
            {
                action(presenter);
            }
            catch (Exception ex)
            {
                // The warning text is the presenter's class name, " : " and the exception message;
                // the exception is not rethrown.
                Logger.Warn(ex, presenter.GetType().Name + " : " + ex.Message);
            }
        }
    }
}
