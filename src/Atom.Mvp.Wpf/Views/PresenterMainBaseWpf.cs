/*
 * Base presenter for a main window: it broadcasts "MainFormLoad" when the view loads, which the
 * splash presenter listens for to close itself. On close it saves the layout first, and Dispose
 * detaches the load handler.
 */
using System;
using Atom.Mvp.Wpf.Views.Interfaces;

namespace Atom.Mvp.Wpf.Views
{
    /// <summary>
    /// Base pour une form principale en WPF
    /// </summary>
    public abstract class PresenterMainBaseWpf<T> : PresenterBaseWpf<T>, IDisposable where T : class, IViewMainBaseWpf
    {
        /// <summary>
        /// Passes false as disableLicenceCheck.
        /// </summary>
        protected PresenterMainBaseWpf(T aView) : this(aView, false)
        { }

        protected PresenterMainBaseWpf(T aView, bool disableLicenceCheck) : base(aView, disableLicenceCheck)
        {
            View.Load += OnViewLoaded;
        }

        public void Dispose()
        {
            if (View != null)
            {
                View.Load -= OnViewLoaded;
            }
        }

        public override void CloseView()
        {
            // Layout is saved while the view is still open, before the base close runs.
            ViewManager.SaveAndReorderLayout();
            base.CloseView();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        void OnViewLoaded(object sender, EventArgs e)
        {
            SendMvpMsg("MainFormLoad", null);
        }
    }
}
