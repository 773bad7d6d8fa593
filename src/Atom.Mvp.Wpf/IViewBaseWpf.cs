using System;
using System.Windows.Threading;
using DevExpress.Xpf.Docking;

namespace Atom.Mvp.Wpf
{
    /// <summary>
    /// A WPF view (ViewBaseWpf): its dispatcher, its title, its dock content and its WPF dialogs.
    /// </summary>
    public interface IViewBaseWpf : IView
    {
        Dispatcher ViewDispatcher { get; }

        string Title { get; set; }

        bool CanShutDownApp { get; set; }

        /// <summary>
        /// True while the view applies its saved options.
        /// </summary>
        bool IsLoadingOptions { get; }

        ContentItem CreateDockableContent(ContentItem layoutContent);

        void ShowInputBox(string title, string inputQuestion, string defaultInput, Action<bool, string> callbackResponse);
    }

    /// <summary>
    /// A WPF view whose bound data can be updated in one block (PresenterAsyncWpf).
    /// </summary>
    public interface IViewDataUpdateWpf : IViewBaseWpf
    {
        void BeginDataUpdate();

        void EndDataUpdate();
    }

    /// <summary>
    /// A presenter of a WPF view (PresenterBaseWpf).
    /// </summary>
    public interface IPresenterBaseWpf : IPresenter
    {
    }

    /// <summary>
    /// A binding list whose bindings can be reset from any thread (CrossThreadBindingList).
    /// </summary>
    public interface ICrossThreadBindingList
    {
        void ResetBindings();
    }
}
