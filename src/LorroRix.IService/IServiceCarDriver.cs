/*
 * Declares per-event car and driver access. Callers can read all of them by event id, save them in
 * bulk and get back the saved items with an error message, and delete them by arrays of ids for a
 * success flag.
 */
using System.Collections.Generic;
using Atom.Core;
using Atom.Mvp;
using LorroRix.ObjectData;


namespace LorroRix.IService
{
    public interface IServiceCarDriver : Atom.Mvp.IService
    {
        //Car
        IEnumerable<Car> GetAllCars(long eventId);
        IEnumerable<Car> SetCars(IEnumerable<Car> cars, out string errMsg);
        bool DeleteCars(long[] carIds, out string errMsg);

        //Driver
        IEnumerable<Driver> GetAllDrivers(long eventId);
        IEnumerable<Driver> SetDrivers(IEnumerable<Driver> drivers, out string errMsg);
        bool DeleteDrivers(long[] driverIds, out string errMsg);
    }
}
