/*
 * Pairs a view instance with its display name for one report entry; both setters notify on every
 * assignment, even when the value is unchanged.
 */
using Atom.Mvp;
using Atom.Mvp.Wpf;

namespace LorroRix.Client.ObjectData.ViewModel
{
  public class ReportItemViewModel: ViewModelBase
  {
    private IView _viewInstance;
    private string _viewName;
    public IView ViewInstance
    {
      get { return _viewInstance; }
      set
      {
        _viewInstance = value;
        OnPropertyChanged(nameof(ViewInstance));
      }
    }
    public string ViewName
    {
      get { return _viewName; }
      set
      {
        _viewName = value;
        OnPropertyChanged(nameof(ViewName));
      }
    }
  }
}
