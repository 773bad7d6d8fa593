/*
 * Holds every known car in a concurrent read-only dictionary keyed by car id, and answers
 * event-scoped lookups by scanning all stored cars. Most filters match on EventId, then on flags
 * such as IsSafetyCar, IsInMyTeam or IsEnemyToFollow. Text matches on car number or category
 * ignore case. Methods that return car numbers or categories drop duplicates through a HashSet.
 * Several queries return null rather than an empty sequence when there are no values or the input
 * text is empty, so callers must check.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Atom.Core;
using Atom.Mvp;
using LorroRix.ObjectData;
using LorroRix.Client.IService.DataManager;

namespace LorroRix.Client.ModelMetier.DataManager
{
    public sealed class CarManager : DataManagerConcurrentDictionnaryReadOnly<long, Car>,
                                     ICarManager
    {
        public CarManager() { }

        public IEnumerable<Car> GetAllCars() { return Values ?? Array.Empty<Car>(); }
        /// <summary>
        /// Safety cars are left out unless includeSafetyCars is true; a null Values gives an empty
        /// array.
        /// </summary>
        public IList<Car> GetAllCarsByEvent(long eventId, bool includeSafetyCars = false)
        {
            return Values?.Where(x => x.EventId == eventId && (includeSafetyCars || !x.IsSafetyCar)).ToArray() ?? Array.Empty<Car>();
        }

        /// <summary>
        /// Yields the same ids as the cars from GetAllCarsByEvent, but built as a mutable list.
        /// </summary>
        public IList<long> GetAllCarIdsByEvent(long eventId, bool includeSafetyCars = false)
        {
            IList<long> carIds = new List<long>(); 
            if (Values != null)
            {
                foreach (Car car in Values)
                {
                    if (car.EventId == eventId)
                    {
                        if (includeSafetyCars || !car.IsSafetyCar)
                        {
                            carIds.Add(car.Id);
                        }
                    }
                }
            }

            return carIds;
        }

        public void SetCar(Car item)
        {
            if (item == null)
                return;

            this.AddValue(item.Id, item);
        }
        public void DeleteCar(long id)
        {
            // Ids of zero or less are ignored and never reach the dictionary.
            if (id <= 0)
                return;

            this.DeleteValue(id);
        }
        /// <summary>
        /// Returns the first car of the event whose number matches ignoring case; among duplicates,
        /// which one is first depends on the order Values yields.
        /// </summary>
        public Car GetCarByEventAndCarNumber(long currentEventId, string carNum)
        {
            if (Values == null || string.IsNullOrEmpty(carNum))
            {
                return null;
            }

            foreach (Car car in Values)
            {
                if (car.EventId == currentEventId && car.CarNumber.Equals(carNum, StringComparison.InvariantCultureIgnoreCase))
                {
                    return car;
                }
            }

            return null;
        }

        /// <summary>
        /// Both getters return null when the id is unknown.
        /// </summary>
        public string GetCarColor(long id) { return GetValue(id)?.Color; }
        public string GetCarClass(long carId) { return GetValue(carId)?.Category; }
        /// <summary>
        /// A car with a null or empty Category counts as part of the class only when isDefaultClass
        /// is true. For example, with className "GT" and isDefaultClass true, both cars with
        /// Category "gt" and cars with no category are returned.
        /// </summary>
        public IEnumerable<Car> GetAllCarByClassAndEvent(string className, bool isDefaultClass, long eventId)
        {
            if (Values == null || string.IsNullOrEmpty(className))
            {
                return null; 
            }

            List<Car> res = new(); 
            foreach (Car car in Values)
            {
                if (car.EventId == eventId)
                {
                    if ((car.Category != null && car.Category.Equals(className, StringComparison.InvariantCultureIgnoreCase))
                     || (string.IsNullOrEmpty(car.Category) && isDefaultClass))
                    {
                        res.Add(car); 
                    }
                }
            }

            return res; 
        }
        /// <summary>
        /// Team cars with no category are reported under the name "Default", and each class name
        /// appears once.
        /// </summary>
        public IEnumerable<string> GetAllCarClassInMyTeamEvent(long eventId)
        {
            if (Values == null)
            {
                return null;
            }

            HashSet<string> hs = new HashSet<string>();
            foreach (Car car in Values)
            {
                if (car.EventId == eventId)
                {
                    if (car.IsInMyTeam)
                    {
                        hs.Add(string.IsNullOrEmpty(car.Category) ? "Default" : car.Category);
                    }
                }
            }

            return hs;
        }

        public IList<Car> GetAllSafetyCars() { return Values?.Where(x => x.IsSafetyCar).ToArray() ?? Array.Empty<Car>(); }
        /// <summary>
        /// Returns each team car number of the event once; like the enemy variant below, it returns
        /// null only when Values is null.
        /// </summary>
        public IEnumerable<string> GetAllCarsInMyTeamEvent(long eventId)
        {
            if (Values == null)
            {
                return null;
            }

            HashSet<string> hs = new HashSet<string>();
            foreach (Car car in Values)
            {
                if (car.EventId == eventId)
                {
                    if (car.IsInMyTeam)
                    {
                        hs.Add(car.CarNumber);
                    }
                }
            }

            return hs;
        }
        public IEnumerable<string> GetAllCarsEnemyEvent(long eventId)
        {
            if (Values == null)
            {
                return null;
            }

            HashSet<string> hs = new HashSet<string>();
            foreach (Car car in Values)
            {
                if (car.EventId == eventId)
                {
                    if (car.IsEnemyToFollow)
                    {
                        hs.Add(car.CarNumber);
                    }
                }
            }

            return hs;
        }
    }
}
