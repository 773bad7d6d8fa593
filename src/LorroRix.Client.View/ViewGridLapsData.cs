using Atom.Mvp.Wpf;

namespace LorroRix.Client.View
{
    /// <summary>
    /// Data shown by ViewGridLaps beside its grid: the title the presenter gives the view.
    /// </summary>
    public class ViewGridLapsData : ViewModelBase
    {
        private string _gridTitle;

        public string GridTitle
        {
            get => _gridTitle;
            set { _gridTitle = value; OnPropertyChanged(nameof(GridTitle)); }
        }
    }
}
