/*
 * Keeps a list of car selections, matched mainly by car number ignoring case, and saves it through
 * the base list manager's asynchronous write. Readers go through GetValue. SetCarSelection,
 * DeleteCarSelection and ResetCarAndEventIds take the base Lock, work directly on the underlying
 * list, then start a write. The file location reaches the service interface through FilePath,
 * which forwards to the base property.
 */
using Atom.Mvp;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.ObjectData.Entities;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.Client.ModelMetier.DataManager
{
    public class CarSelectionManager : DataManagerList<CarSelection>,
                                       ICarSelectionManager
    {
        public CarSelectionManager()
            : base()
        {
        }

        /// <summary>
        /// Never returns null, so callers can enumerate the result directly.
        /// </summary>
        public IEnumerable<CarSelection> GetAllCarSelection() 
        {
            var data = this.GetValue();
            if (data == null)
                return new List<CarSelection>();

            return data;
        }
        /// <summary>
        /// A non-positive event id gives an empty list; otherwise selections are filtered from
        /// GetAllCarSelection.
        /// </summary>
        public IEnumerable<CarSelection> GetAllCarSelectionByEvent(long eventId)
        {
            List<CarSelection> carSelection = new List<CarSelection>();
            if (eventId <= 0)
            {
                return carSelection;
            }
            IEnumerable<CarSelection> datas = this.GetAllCarSelection();
            if (datas.Any())
            {
                foreach (var data in datas)
                {
                    if (data.EventId == eventId)
                    {
                        carSelection.Add(data);
                    }
                }
            }
            return carSelection;
        }
        /// <summary>
        /// Returns the first selection whose non-empty number matches ignoring case, or null.
        /// </summary>
        public CarSelection GetCarSelection(string carNumber)
        {
            if (string.IsNullOrEmpty(carNumber))
                return null;

            var data = this.GetValue();
            if (data == null)
                return null;

            foreach (var item in data)
            {
                if (!string.IsNullOrEmpty(item.CarNumber) && item.CarNumber.Equals(carNumber, System.StringComparison.InvariantCultureIgnoreCase))
                    return item;
            }

            return null;
        }
        /// <summary>
        /// Ids of zero or less return null, so selections zeroed by ResetCarAndEventIds can no
        /// longer be found by id, only by number.
        /// </summary>
        public CarSelection GetCarSelection(long carId)
        {
            if (carId <= 0)
            {
                return null;
            }

            var datas = this.GetValue();
            if (datas == null)
                return null;

            foreach (var data in datas)
            {
                if (data.CarId == carId)
                {
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// Updates the selection with the same car number in place, or adds a clone when none
        /// exists, so the caller's object is never stored itself. A null selection or empty number
        /// does nothing. With doWrite false, the change stays in memory until a later write.
        /// </summary>
        public void SetCarSelection(CarSelection carSelection, bool doWrite = true)
        {
            if (string.IsNullOrEmpty(carSelection?.CarNumber))
                return;

            lock (Lock)
            {
                CarSelection currentCarSelectInfo = null;
                foreach (var item in ((List<CarSelection>)this.Value))
                {
                    if (item.CarNumber.Equals(carSelection.CarNumber, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        currentCarSelectInfo = item;
                        break;
                    }
                }
                if (currentCarSelectInfo == null)
                {
                    this.Add(carSelection.Clone() as CarSelection);
                }
                else
                {
                    currentCarSelectInfo.SetCarSelection(carSelection);
                }
            }

            if (doWrite)
                this.WriteAsynchrone();
        }
        /// <summary>
        /// Removes the first selection whose number matches ignoring case, and writes only when
        /// something was actually removed.
        /// </summary>
        public void DeleteCarSelection(string carNumber)
        {
            if (string.IsNullOrEmpty(carNumber))
                return;

            bool removed = false;
            lock (Lock)
            {
                CarSelection carSelToDelete = null;
                foreach (var item in ((List<CarSelection>)this.Value))
                {
                    if (item.CarNumber.Equals(carNumber, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        carSelToDelete = item;
                        break;
                    }
                }
                if (carSelToDelete != null)
                {
                    this.Remove(carSelToDelete);
                    removed = true;
                }
            }

            if (removed)
                this.WriteAsynchrone();
        }

        /// <summary>
        /// Sets the car and event ids of every selection to zero but keeps the car numbers, so
        /// entries can still be matched by number; a write always follows.
        /// </summary>
        public void ResetCarAndEventIds()
        {
            lock (Lock)
            {
                foreach (var item in ((List<CarSelection>)this.Value))
                {
                    item.CarId = 0;
                    item.EventId = 0;
                }
            }

            this.WriteAsynchrone();
        }

        string IService.DataManager.ICarSelectionManager.FilePath { get => FilePath; set => FilePath = value; }
    }
}
