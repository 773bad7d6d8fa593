/*
 * An observable list of Ghost objects that raises change notices for bound views. It can be built
 * empty or from a sequence, and ToString returns a fixed label.
 */
namespace LorroRix.Client.ObjectData.ViewModel
{
    using DevExpress.Mvvm;
    using LorroRix.ObjectData;
    using System.Collections.ObjectModel;
    
    public class GhostsViewModel: ObservableCollection<Ghost>
    {
        public GhostsViewModel():base() { }
        public GhostsViewModel(IEnumerable<Ghost> ghosts) : base(ghosts) { }

        public override string ToString()
        {
            return "Ghosts list";
        }
    }
}
