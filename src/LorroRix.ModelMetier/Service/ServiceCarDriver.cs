/*
 * Wraps the car and driver repository of the database manager in a service that catches every
 * exception. Each method validates its input, calls _db.CarDriverRepo, and on failure logs the
 * message and returns null or false; write methods also hand the message back through errMsg.
 * Saving cars is the only path that goes beyond the database: the saved cars are forwarded to the
 * model's data stream service.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.IDatabase;
using LorroRix.IService;
using LorroRix.ObjectData;
using System;
using System.Collections.Generic;

namespace LorroRix.ModelMetier.Service
{
  public class ServiceCarDriver : Service<LorroRixModel>, IServiceCarDriver
  {
    private readonly IDbManager _db;

    public ServiceCarDriver(IDbManager db)
    {
      _db = db;
    }



    /// <summary>
    /// An eventId of zero or below returns null without calling the repository, so callers get the
    /// same null for a bad id as for a failed query.
    /// </summary>
    public IEnumerable<Car> GetAllCars(long eventId)
    {
      try
      {
        if (eventId <= 0)
          return null;
        return _db.CarDriverRepo.GetAllCarByEvent(eventId);
      }
      catch (Exception ex)
      {
        Logger.Error($"GetAllCars err : {ex.Message}");
        return null;
      }
    }

    public IEnumerable<Car> SetCars(IEnumerable<Car> cars, out string? errMsg)
    {
      // errMsg is cleared first so a caller reading it after a normal return never sees a stale
      // value.
      errMsg = null;
      try
      {
        if (cars.IsNullOrEmpty())
          return null;
        // The data stream is updated from the cars the repository returns, not from the input, and
        // only after the write succeeds; an exception skips the stream update.
        var newCars = _db.CarDriverRepo.SetCars(cars, false);
        if (! newCars.IsNullOrEmpty())
        {
          Mdl.SrvDataStream.UpdateMapCarsInfo(newCars);
        }
        return newCars;
      }
      catch (Exception ex)
      {
        errMsg = ex.Message;
        Logger.Error($"SetCars err : {ex.Message}");
        return null;
      }
    }

    public bool DeleteCars(long[] carIds, out string? errMsg)
    {
      errMsg = null;
      try
      {
        if (carIds.IsNullOrEmpty())
          return false;
        return _db.CarDriverRepo.DeleteCars(carIds, true);
      }
      catch (Exception ex)
      {
        errMsg = ex.Message;
        Logger.Error($"DeleteCars err : {ex.Message}");
        return false;
      }
    }

    public IEnumerable<Driver> GetAllDrivers(long eventId)
    {
      try
      {
        if (eventId <= 0)
          return null;
        return _db.CarDriverRepo.GetAllDriverByEvent(eventId);
      }
      catch (Exception ex)
      {
        Logger.Error($"GetAllDrivers err : {ex.Message}");
        return null;
      }
    }

    public IEnumerable<Driver> SetDrivers(IEnumerable<Driver> drivers, out string? errMsg)
    {
      errMsg = null;
      try
      {
        if (drivers.IsNullOrEmpty())
          return null;
        // Unlike SetCars, saved drivers are returned without notifying the data stream.
        return _db.CarDriverRepo.SetDrivers(drivers, false);
      }
      catch (Exception ex)
      {
        errMsg = ex.Message;
        Logger.Error($"SetDrivers err : {ex.Message}");
        return null;
      }
    }

    public bool DeleteDrivers(long[] driverIds, out string? errMsg)
    {
      errMsg = null;
      try
      {
        if (driverIds.IsNullOrEmpty())
          return false;
        return _db.CarDriverRepo.DeleteDrivers(driverIds);
      }
      catch (Exception ex)
      {
        errMsg = ex.Message;
        Logger.Error($"DeleteDrivers err : {ex.Message}");
        return false;
      }
    }




  }
}
