/*
 * Contract with one callback that takes the newly active view.
 */
using Atom.Core.Persistence;

namespace Atom.Mvp
{
    public interface IPresenterMain
    {
        void ActiveViewChanged(IView e);
    }
}
