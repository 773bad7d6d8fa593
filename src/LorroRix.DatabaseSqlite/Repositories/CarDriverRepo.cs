/*
 * A repository for cars and their drivers that builds on the shared SQLite base and its static
 * write lock. Saving a car finds its stored row with the row's existence query, then either
 * inserts it or merges fields. When the data comes from a stream, fields kept in the database win
 * over stream values, and blank stream strings are filled back in from the stored row. After
 * saving, each car's drivers get its id and are saved through SetDrivers. SetDrivers first gives
 * every driver a unique, positive running order within its car, then writes the batch inside any
 * transaction already open. Deleting a car first removes its time, custom-value, speed and driver
 * rows through sibling repositories on the same connection, then the car, all in one transaction.
 */
using Atom.Core;
using NLog;
using LorroRix.IDatabase.Repositories;
using LorroRix.DatabaseSqlite.Model;
using LorroRix.IDatabase;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.DatabaseSqlite.Repositories
{
    public class CarDriverRepo : BaseRepoSqlite, ICarDriverRepo
    {
        public CarDriverRepo(SQLiteConnection dbConnection) : base(dbConnection)
        {
        }

        public IEnumerable<Car> GetAllCarByEvent(long eventId)
        {
            // Returns null, not an empty sequence, when the event has no cars.
            return GetAllByQuery<Car, CarDB>("Select * from Car where EventId = ?", eventId);
        }

        /// <summary>
        /// Saves one car and its drivers in one transaction. The stored car is found by the
        /// existence query built from Id, CarNumber and EventId. On update, every editable field of
        /// the caller's car overwrites the stored row. Returns null and rolls back if the car or
        /// its drivers fail to save.
        /// </summary>
        public Car SetCar(Car car)
        {
            if (car is null)
                return null;

            CarDB? carDB = null;
            bool isInsert = false;

            // Only the fields that the existence query reads are filled in. This temporary row is
            // used just for the lookup.
            CarDB tempCarDB = new CarDB()
            {
                Id = car.Id,
                CarNumber = car.CarNumber,
                EventId = car.EventId,
            };

            var queryCarDB = Db.FindWithQuery<CarDB>(tempCarDB.SqlExist, tempCarDB.SqlExistParams);

            if (queryCarDB == null)
            {
                carDB = (CarDB)car;
                isInsert = true;
            }
            else
            {
                carDB = queryCarDB;
                // The stored Id replaces the caller's, so the drivers below are tied to the row
                // that really exists.
                car.Id = queryCarDB.Id;

                carDB.Category = car.Category;
                carDB.Color = car.Color;
                carDB.ProviderId = car.ProviderId;
                carDB.TeamName = car.TeamName;
                carDB.CarNumber = car.CarNumber;
                carDB.EventId = car.EventId;
                carDB.PitPosition = (int)car.PitPosition;
                carDB.IsInMyTeam = car.IsInMyTeam;
                carDB.IsEnemyToFollow = car.IsEnemyToFollow;
                carDB.Watch = car.Watch;
                carDB.LapStint = car.LapStint;
                carDB.PitStopTime = car.PitStopTime;
                carDB.LastPitStopTime = car.LastPitStopTime;
                carDB.TyreManufacturer = car.TyreManufacturer;
                carDB.IsSafetyCar = car.IsSafetyCar;
                carDB.Ghosts = Ghost.SerializeGhostsToJSON(car.Ghosts);
                // A missing or non-positive default lap time is stored as 0. For example, null or
                // -5 both become 0, and 92.4 stays 92.4.
                if (car.DefaultLapTime != null && car.DefaultLapTime > 0)
                    carDB.DefaultLapTime = car.DefaultLapTime.Value;
                else
                    carDB.DefaultLapTime = 0;
            }

            if (carDB != null)
            {
                try
                {
                    System.Diagnostics.Debug.Assert(SyncLock.RecursiveReadCount == 0, "Sync de write lock");
                    SyncLock.EnterWriteLock();
                    Db.BeginTransaction();

                    if (isInsert)
                    {
                        if (Db.Insert(carDB) <= 0)
                        {
                            car = null;
                        }
                        else
                            car.Key = carDB.Key;
                    }
                    else
                    {
                        if (Db.Update(carDB) <= 0)
                        {
                            car = null;
                        }
                    }

                    // Drivers are saved while this method still holds the write lock and
                    // transaction. SetDrivers sees the open transaction and does not start its
                    // own, so car and drivers commit or roll back together.
                    if (car is not null && !car.Drivers.IsNullOrEmpty())
                    {
                        foreach (var driver in car.Drivers)
                            driver.CarId = car.Id;
                        var resultDrivers = SetDrivers(car.Drivers);
                        if (resultDrivers == null)
                        {
                            // A null from SetDrivers means a driver write failed. Nulling car
                            // makes the finally block roll back the car row too.
                            car = null;
                        }
                        else
                        {
                            car.Drivers = resultDrivers;
                        }
                    }
                }
                catch (Exception)
                {
                    car = null;

                    throw;
                }
                finally
                {
                    if (car == null)
                        Db.Rollback();
                    else
                        Db.Commit();

                    SyncLock.ExitWriteLock();
                }

                return car;
            }
            else
                return null;
        }

        /// <summary>
        /// Saves a batch of cars, with their drivers, in one transaction. Any failed insert or
        /// update, or any driver failure, returns null and rolls back the whole batch. When
        /// fromDataStream is true and the incoming car is not a safety car, the stored row keeps
        /// its user-managed fields and copies them back onto the caller's car.
        /// </summary>
        public IEnumerable<Car> SetCars(IEnumerable<Car> cars, bool fromDataStream = false)
        {
            if (cars.IsNullOrEmpty())
                return null;

            List<Car> resultCarsList = new List<Car>();
            try
            {
                System.Diagnostics.Debug.Assert(SyncLock.RecursiveReadCount == 0, "Sync de write lock");
                SyncLock.EnterWriteLock();
                Db.BeginTransaction();

                foreach (Car car in cars)
                {
                    CarDB? carDB = null;
                    bool isInsert = false;

                    CarDB tempCarDB = new CarDB()
                    {
                        Id = car.Id,
                        CarNumber = car.CarNumber,
                        EventId = car.EventId,
                    };

                    var queryCarDB = Db.FindWithQuery<CarDB>(tempCarDB.SqlExist, tempCarDB.SqlExistParams);

                    if (queryCarDB == null)
                    {
                        carDB = (CarDB)car;
                        isInsert = true;
                    }
                    else
                    {
                        carDB = queryCarDB;
                        car.Id = queryCarDB.Id;

                        carDB.ProviderId = car.ProviderId;
                        carDB.CarNumber = car.CarNumber;
                        carDB.EventId = car.EventId;
                        // Stream branch: the stream supplies ProviderId, CarNumber and EventId
                        // only. Pit position, lap times, team flags, watch state and the
                        // safety-car flag come back from the stored row. Ghosts and PitPosition
                        // are not written from the stream here.
                        if (fromDataStream && car.IsSafetyCar == false)
                        {
                            // An unknown stored pit position falls back to IN_PIT_FL_OUT instead of
                            // being cast blindly.
                            CarPitStopPosition carPitPos = CarPitStopPosition.IN_PIT_FL_OUT;
                            if (Enum.IsDefined(typeof(CarPitStopPosition), carDB.PitPosition))
                            {
                                carPitPos = (CarPitStopPosition)carDB.PitPosition;
                            }
                            car.PitPosition = carPitPos;
                            // The stored 0 used for no default lap time becomes null on the model,
                            // the reverse of what SetCar stores.
                            car.DefaultLapTime = carDB.DefaultLapTime > 0 ? carDB.DefaultLapTime : null;
                            car.IsInMyTeam = carDB.IsInMyTeam;
                            car.IsEnemyToFollow = carDB.IsEnemyToFollow;
                            car.Watch = carDB.Watch;
                            car.LapStint = carDB.LapStint;
                            car.PitStopTime = carDB.PitStopTime;
                            car.LastPitStopTime = carDB.LastPitStopTime;
                            
                            // For each descriptive string, a non-empty stream value replaces the
                            // stored one, and an empty stream value is filled from the row. For
                            // example, if the stream sends Color empty and the row has "Red", the
                            // car gets "Red".
                            if (!string.IsNullOrEmpty(car.Category))
                                carDB.Category = car.Category;
                            else
                                car.Category = carDB.Category;

                            if (!string.IsNullOrEmpty(car.Color))
                                carDB.Color = car.Color;
                            else
                                car.Color = carDB.Color;

                            if (!string.IsNullOrEmpty(car.TyreManufacturer))
                                carDB.TyreManufacturer = car.TyreManufacturer;
                            else
                                car.TyreManufacturer = carDB.TyreManufacturer;

                            if (!string.IsNullOrEmpty(car.TeamName))
                                carDB.TeamName = car.TeamName;
                            else
                                car.TeamName = carDB.TeamName;

                            car.IsSafetyCar = carDB.IsSafetyCar;
                        }
                        else
                        {
                            // Non-stream branch, also taken for a stream safety car: the caller's
                            // values overwrite the row. A null default lap time is stored as 0.
                            carDB.DefaultLapTime = car.DefaultLapTime ?? 0;
                            carDB.Category = car.Category;
                            carDB.Color = car.Color;
                            carDB.PitPosition = (int)car.PitPosition;
                            carDB.IsInMyTeam = car.IsInMyTeam;
                            carDB.IsEnemyToFollow = car.IsEnemyToFollow;
                            carDB.Watch = car.Watch;
                            carDB.LapStint = car.LapStint;
                            carDB.PitStopTime = car.PitStopTime;
                            carDB.LastPitStopTime = car.LastPitStopTime;
                            carDB.TyreManufacturer = car.TyreManufacturer;
                            carDB.TeamName = car.TeamName;
                            // OR-ing the flag means a row once marked as a safety car stays
                            // marked, whatever later updates send.
                            carDB.IsSafetyCar |= car.IsSafetyCar;
                            carDB.Ghosts = Ghost.SerializeGhostsToJSON(car.Ghosts);
                        }
                    }

                    if (isInsert)
                    {
                        if (Db.Insert(carDB) <= 0)
                        {
                            resultCarsList = null;
                            break;
                        }

                        // Do not change car Id, or we can get duplicate forced record on CarsDataStreamAppender.OnNext method
                        car.Key = carDB.Key;
                        resultCarsList.Add(car);
                    }
                    else
                    {
                        if (Db.Update(carDB) <= 0)
                        {
                            resultCarsList = null;
                            break;
                        }

                        resultCarsList.Add(car);
                    }

                    // Drivers are saved only while the batch is still good. Each driver is tied to
                    // the car's current Id before the save.
                    if (resultCarsList is not null && !car.Drivers.IsNullOrEmpty())
                    {
                        foreach (var driver in car.Drivers)
                            driver.CarId = car.Id;
                        var resultDrivers = SetDrivers(car.Drivers, fromDataStream);
                        if (resultDrivers == null)
                        {
                            resultCarsList = null;
                            break;
                        }
                        car.Drivers = resultDrivers;
                    }
                }
            }
            catch (Exception)
            {
                resultCarsList = null;

                throw;
            }
            finally
            {
                if (resultCarsList == null)
                    Db.Rollback();
                else
                    Db.Commit();

                SyncLock.ExitWriteLock();
            }

            return resultCarsList;
        }

        /// <summary>
        /// Deletes a car and everything tied to it in one transaction. Children go first, then the
        /// car, so no remaining row still refers to the deleted car. Each step runs only while
        /// every earlier one returned true, and any false or exception rolls back all of them. Ids
        /// of 0 or below return false without touching the database.
        /// </summary>
        public bool DeleteCar(long carId)
        {
            if (carId <= default(long))
                return false;

            bool result = true;
            try
            {
                System.Diagnostics.Debug.Assert(SyncLock.RecursiveReadCount == 0, "Sync de write lock");
                SyncLock.EnterWriteLock();
                Db.BeginTransaction();

                // The sibling repositories share this connection, so their deletes join the
                // transaction opened above.
                TimeRepo timeRepo = new TimeRepo(Db);
                result &= timeRepo.DeleteInoutByCar(carId);
                if (result)
                    result &= timeRepo.DeleteInterTimeByCar(carId);

                if (result)
                    result &= timeRepo.DeleteLapTimeByCar(carId);

                CustomFieldValueRepo customFieldRepo = new CustomFieldValueRepo(Db);
                if (result)
                    result &= customFieldRepo.DeleteAllCustomValueByCar(carId);

                SpeedAcRepo speedAcRepo = new SpeedAcRepo(Db);
                if (result)
                    result &= speedAcRepo.DeleteSpeedAcByCar(carId);

                if (result)
                    result &= DeleteDriversByCar(carId);

                if (result)
                    result &= Db.Delete<CarDB>(carId) >= 0;
            }
            catch (Exception)
            {
                result = false;
                throw;
            }
            finally
            {
                if (!result)
                    Db.Rollback();
                else
                    Db.Commit();

                SyncLock.ExitWriteLock();
            }

            return result;
        }

        /// <summary>
        /// Same cascade as DeleteCar, over many ids and in one transaction. The first failed step
        /// stops the loop and rolls back every car. With useNewTransaction false, the write lock is
        /// still taken, but commit or rollback is left to the caller's transaction.
        /// </summary>
        public bool DeleteCars(IEnumerable<long> carIds, bool useNewTransaction = true)
        {
            if (carIds.IsNullOrEmpty())
                return false;

            bool result = true;
            try
            {
                System.Diagnostics.Debug.Assert(SyncLock.RecursiveReadCount == 0, "Sync de write lock");
                SyncLock.EnterWriteLock();

                if (useNewTransaction)
                    Db.BeginTransaction();

                TimeRepo timeRepo = new TimeRepo(Db);
                SpeedAcRepo speedAcRepo = new SpeedAcRepo(Db);

                foreach (long carId in carIds)
                {
                    if (result == false)
                        break;

                    if (result)
                        result &= timeRepo.DeleteInoutByCar(carId);

                    if (result)
                        result &= timeRepo.DeleteInterTimeByCar(carId);

                    if (result)
                        result &= timeRepo.DeleteLapTimeByCar(carId);

                    CustomFieldValueRepo customFieldRepo = new CustomFieldValueRepo(Db);
                    if (result)
                        result &= customFieldRepo.DeleteAllCustomValueByCar(carId);

                    if (result)
                        result &= speedAcRepo.DeleteSpeedAcByCar(carId);

                    if (result)
                        result &= DeleteDriversByCar(carId);

                    if (result)
                        result &= Db.Delete<CarDB>(carId) >= 0;
                }
            }
            catch (Exception)
            {
                result = false;
                throw;
            }
            finally
            {
                if (useNewTransaction)
                {
                    if (!result)
                        Db.Rollback();
                    else
                        Db.Commit();
                }

                SyncLock.ExitWriteLock();
            }

            return result;
        }

        public IEnumerable<Driver> GetAllDriverByEvent(long eventId)
        {
            // Joins Driver to Car so that only drivers whose car belongs to the event are
            // returned.
            return GetAllByQuery<Driver, DriverDB>("Select d.* from Driver d, Car c where c.EventId = ? and d.CarId = c.Id", eventId);
        }

        public IEnumerable<Driver> GetAllDriverByCar(long carId)
        {
            return GetAllByQuery<Driver, DriverDB>("Select * from Driver where CarId = ?", carId);
        }

        /// <summary>
        /// Saves one driver after making sure its Order is positive and not taken by another driver
        /// of the same car. If it is not, the driver gets one more than the highest stored order.
        /// For example, with stored orders 1 and 2, a new driver asking for 2 or 0 gets 3.
        /// </summary>
        public Driver SetDriver(Driver driver)
        {
            if (driver is null)
                return null;

            var drivers = GetAllDriverByCar(driver.CarId);
            if (drivers == null)
                drivers = new List<Driver>();
            int driverOrder = 0;
            foreach (var drvr in drivers)
            {
                // The stored copy of this same driver takes the requested order, so it is not
                // counted as a clash below and the highest order reflects the new value.
                if (drvr.Id == driver.Id)
                    drvr.Order = driver.Order;
                if (drvr.Order > driverOrder)
                    driverOrder = drvr.Order;
            }

            // A clash is a stored driver with the same order and a different Id. When both Ids are
            // 0, the names are compared instead, ignoring case, and they must differ.
            if (driver.Order <= 0 || drivers.Any(x => ((driver.Id == 0 && !x.Name.Equals(driver.Name, StringComparison.InvariantCultureIgnoreCase) ||
                                                        driver.Id != x.Id) && x.Order == driver.Order)))
            {
                driverOrder++;
                driver.Order = driverOrder;
            }

            return SetEntity<Driver, DriverDB>(driver);
        }

        /// <summary>
        /// Sorts the drivers by CarId. Within each car it fixes any order that is zero, negative or
        /// already taken, then saves all drivers in one SetEntities call. Returns null if the input
        /// is empty or any write fails.
        /// </summary>
        public IEnumerable<Driver> SetDrivers(IEnumerable<Driver> drivers, bool fromDataStream = false)
        {
            if (drivers.IsNullOrEmpty())
                return null;

            foreach (var driverGroup in drivers.GroupBy(x => x.CarId))
            {
                var dbDrivers = GetAllDriverByCar(driverGroup.Key);
                if (dbDrivers == null)
                    dbDrivers = new List<Driver>();

                int driverOrder = 0;
                // Each stored driver is matched to an incoming one by Id, or by ProviderId when
                // the incoming driver is new (Id 0). The match copies the incoming order onto the
                // stored copy. The stored maximum then reflects the requested orders.
                foreach (var drvr in dbDrivers)
                {
                    foreach (var drv in driverGroup)
                    {
                        if (drv.Id == drvr.Id)
                        {
                            drvr.Order = drv.Order;
                            break;
                        }
                        else if (drv.Id == 0 && drvr.ProviderId == drv.ProviderId)
                        {
                            // The stored copy takes the incoming Id of 0, only in memory. The
                            // clash check then sees them as the same driver unless their names
                            // differ, so a new stream driver does not clash with its own stored
                            // row.
                            drvr.Id = drv.Id;
                            drvr.Order = drv.Order;
                            break;
                        }
                    }
                    if (drvr.Order > driverOrder)
                        driverOrder = drvr.Order;
                }

                // Drivers that need a new order take consecutive values above the highest one. For
                // example, with a maximum of 3, two conflicting drivers get 4 and 5 in input
                // order.
                foreach (var drv in driverGroup)
                {
                    if (drv.Order <= 0 || dbDrivers.Any(x => ((drv.Id == 0 && !x.Name.Equals(drv.Name, StringComparison.InvariantCultureIgnoreCase) ||
                                                               drv.Id != x.Id) && x.Order == drv.Order)))
                    {
                        driverOrder++;
                        drv.Order = driverOrder;
                    }
                }
            }

            /* Since SQLite doesn't support a considerable number of operations in a simple sql query implementation (like table rename), 
             * it's necessary to disable FK Constraints during some operations.
             * FK Constraints can be disabled and enabled only when we don't have a transaction (begin/commit) opened. 
             * Because of that, we'll manage the transactions here instead of in the SetEntities method.
             */
            return SetEntities<Driver, DriverDB>(drivers, useTransaction: !Db.IsInTransaction, cacheManager: null, fromDataStream: fromDataStream);
        }

        public bool DeleteDriver(long drvId)
        {
            if (drvId <= default(long))
                return false;

            // Ids of 0 or below return false. The base delete runs without a cache manager, so it
            // skips the lookup.
            return DeleteEntity<DriverDB>(drvId);
        }

        public bool DeleteDrivers(IEnumerable<long> drvIds)
        {
            if (drvIds.IsNullOrEmpty())
                return false;
            return DeleteEntities<DriverDB>(drvIds.Cast<object>());
        }

        /// <summary>
        /// Takes no lock and opens no transaction itself. Called from DeleteCar or DeleteCars, it
        /// runs inside their transaction. Ids of 0 or below return false.
        /// </summary>
        public bool DeleteDriversByCar(long carId)
        {
            if (carId <= default(long))
                return false;

            return (Db.Execute("Delete from Driver where CarId = ?", carId)) >= 0;
        }
    }
}
