/*
 * An observable list of Driver objects that raises change notices for bound views. It can be built
 * empty or from a sequence, and ToString returns a fixed label.
 */
namespace LorroRix.Client.ObjectData.ViewModel
{
    using DevExpress.Mvvm;
    using LorroRix.ObjectData;
    using System.Collections.ObjectModel;
    
    public class DriversViewModel: ObservableCollection<Driver>
    {
        public DriversViewModel():base() { }
        public DriversViewModel(IEnumerable<Driver> drivers) : base(drivers) { }
        public override string ToString()
        {
            return "Drivers list";
        }
    }
}
