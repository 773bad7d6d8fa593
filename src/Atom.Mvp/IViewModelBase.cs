/*
 * View-model contract for property-change notifications; CallerMemberName supplies the caller's
 * name when none is passed.
 */
using Atom.Core;
using System.Runtime.CompilerServices;

namespace Atom.Mvp
{
    public interface IViewModelBase
    {
        void SendPropertyChanged(string prop);
        void BeginUpdate();
        void EndUpdate();
        void OnPropertyChanged([CallerMemberName] string propertyName = null);
    }
}
