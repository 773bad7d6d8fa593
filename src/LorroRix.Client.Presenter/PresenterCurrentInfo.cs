using Atom.Mvp.Wpf;
using LorroRix.Client.IView.View;

namespace LorroRix.Client.Presenter;

/// <summary>
/// Presenter of the current information view; the view itself lists the database files to choose
/// from.
/// </summary>
public class PresenterCurrentInfo : PresenterBaseWpf<IViewCurrentInfo>
{
    public PresenterCurrentInfo(IViewCurrentInfo aView) : base(aView)
    {
    }
}
