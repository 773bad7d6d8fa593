/*
 * Stores cars keyed by Id and answers two lookups by scanning every stored entry under the base
 * class's Lock. The first lookup returns all cars of an event, and the second returns the car with
 * a given number in an event.
 */
using LorroRix.Client.WebApiProxy;
using System.Collections.Generic;
using Atom.Office.AddIn.DataManager;

namespace LorroRix.Addin.DataManager
{
    public class CarDataManager : SimpleDataManager<long, Car>
    {
        public CarDataManager() : base((c) => c.Id)
        {
        }

        public IEnumerable<Car> GetAllCarsByEventId(long eventId)
        {
            List<Car> cars = new List<Car>();
            // A non-positive event id returns an empty list without taking the lock.
            if (eventId <= 0) return cars;
            lock (Lock)
            {
                foreach (var i in Values)
                {
                    if (i.Value.EventId == eventId)
                    {
                        cars.Add(i.Value);
                    }
                }
            }
            return cars;
        }

        public Car GetCarByCarNumberAndEventId(string carNumber, long eventId)
        {
            // A null or empty car number, or a non-positive event id, returns null before any
            // scan.
            if (string.IsNullOrEmpty(carNumber) || eventId <= 0) return null;

            lock (Lock)
            {
                // The first entry matching both number and event wins, in the store's enumeration
                // order.
                foreach (var entry in Values)
                {
                    var car = entry.Value;
                    if (car.CarNumber == carNumber)
                    {
                        if (car.EventId == eventId)
                            return entry.Value;
                    }
                }
            }
            return null;
        }
    }
}
