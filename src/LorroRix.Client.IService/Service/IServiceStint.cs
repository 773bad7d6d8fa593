/*
 * Declares listing stint view models and creating one, possibly null, per car.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceStint
{
    StintViewModel? CreateStintViewModel(long carId, StintResult stint);
    IEnumerable<StintViewModel> GetStintsViewModels();
}
