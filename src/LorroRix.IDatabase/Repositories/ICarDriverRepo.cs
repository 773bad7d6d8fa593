/*
 * Cars and drivers are read per event, written in batches and deleted by id. The optional flags
 * default to false for fromDataStream and true for useNewTransaction.
 */
using LorroRix.ObjectData;

namespace LorroRix.IDatabase.Repositories;

public interface ICarDriverRepo
{
    IEnumerable<Car> GetAllCarByEvent(long eventId);
    IEnumerable<Car> SetCars(IEnumerable<Car> cars, bool fromDataStream = false);
    bool DeleteCars(IEnumerable<long> carIds, bool useNewTransaction = true);
    IEnumerable<Driver> GetAllDriverByEvent(long eventId);
    IEnumerable<Driver> SetDrivers(IEnumerable<Driver> drivers, bool fromDataStream = false);
    bool DeleteDrivers(IEnumerable<long> drvIds);
}
