/*
 * Keeps the client's per-car and per-driver selection records in step with the cars and drivers of
 * the current event, and gives callers read and update access to them. Server results arrive as
 * MVP messages (cars or drivers set or deleted, event selection changed) and become updates or
 * deletions on the car and driver selection managers held by the model. Car records are keyed by
 * car number, and driver records by short name plus car number, so existing records are reused and
 * only their CarId, DriverId and EventId are refreshed. Batch updates are stored through the
 * managers, written once with WriteAsynchrone, and then announced with a selection-changed
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Atom.Core;
using Castle.Core.Logging;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.Entities;

namespace LorroRix.Client.ModelMetier.Service
{
    /// <summary>
    /// Runs as an MVP service over the client model, and every read or write goes through
    /// Mdl.CarSelectionManager or Mdl.DriverSelectionManager.
    /// </summary>
    public class ServiceCarSelection : Atom.Mvp.Service<LorroRixClientModel> , IServiceCarSelection
    {
        #region Constructeur

        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public ServiceCarSelection()
        {
            // These five subscriptions are the exact set of messages that OnMvpMsgreceived
            // handles, so a new message must be subscribed here as well as handled there.
            this.SubscribeMvpMsg(LorroRix.Client.IService.Constants.MessagesCarSelection.CARS_UPDATED, Atom.Mvp.MsgPriority.Normal);
            this.SubscribeMvpMsg(LorroRix.Client.IService.Constants.MessagesCarSelection.DRIVERS_UPDATED, Atom.Mvp.MsgPriority.Normal);
            this.SubscribeMvpMsg(LorroRix.Client.IService.Constants.MessagesCarSelection.CARS_DELETED, Atom.Mvp.MsgPriority.Normal);
            this.SubscribeMvpMsg(LorroRix.Client.IService.Constants.MessagesCarSelection.DRIVERS_DELETED, Atom.Mvp.MsgPriority.Normal);
            this.SubscribeMvpMsg(LorroRix.Client.IService.Constants.MessagesCarSelection.EVENT_SELECTION_CHANGED, Atom.Mvp.MsgPriority.Normal);
        }

        #endregion
        #region       Publiques / API

        /// <summary>
        /// Methode d'abonnement aux message MVP
        /// </summary>
        /// <param name="message">Clé du message mvp</param>
        /// <param name="args">Object passé en paramétre</param>
        public override void OnMvpMsgreceived(String message, Object args)
        {
            // An exception from any branch is caught, logged as a warning and not rethrown, and
            // any work the branch finished before the exception is kept.
            try
            {
                // An event change rebuilds both selection sets from the cars and drivers of the
                // new current event.
                if (message == LorroRix.Client.IService.Constants.MessagesCarSelection.EVENT_SELECTION_CHANGED)
                {
                    LoadCarSelections();
                    LoadDriverSelections();
                }
                else if (message == LorroRix.Client.IService.Constants.MessagesCarSelection.CARS_UPDATED)
                {
                    // A payload of another type, or one with no car list, is ignored without any
                    // logging.
                    LorroRix.ObjectData.WcfMessages.WcfMsgSetCars.Results res = args as LorroRix.ObjectData.WcfMessages.WcfMsgSetCars.Results;

                    if (res == null) return;
                    if (res.Cars == null) return;

                    List<LorroRix.Client.ObjectData.Entities.CarSelection> items = new List<CarSelection>();

                    foreach (Car car in res.Cars)
                    {
                        // Safety cars never get a selection record.
                        if (car.IsSafetyCar) continue;

                        // The lookup is by car number, so an existing record is reused and only
                        // its ids are replaced; for example, car "7" arriving with the new Id 42
                        // keeps its record, which now has CarId 42.
                        CarSelection selection = this.CarSelectionMng().GetCarSelection(car.CarNumber);

                        if (selection == null)
                        {
                            items.Add(new CarSelection()
                            {
                                CarNumber = car.CarNumber,
                                CarId = car.Id,
                                EventId = car.EventId,
                            });
                        }
                        else
                        {
                            selection.CarId = car.Id;
                            selection.EventId = car.EventId;
                            items.Add(selection);
                        }
                    }

                    // When the list holds only safety cars, items stays empty, and nothing is
                    // stored or announced.
                    if (items.Count <= 0) return;
                    SetCarSelection(items);
                }
                else if (message == LorroRix.Client.IService.Constants.MessagesCarSelection.DRIVERS_UPDATED)
                {
                    LorroRix.ObjectData.WcfMessages.WcfMsgSetDrivers.Results res = args as LorroRix.ObjectData.WcfMessages.WcfMsgSetDrivers.Results;

                    if (res == null) return;
                    if (res.Drivers == null) return;

                    List<DriverSelection> items = new List<DriverSelection>();

                    foreach (Driver driver in res.Drivers)
                    {
                        // The car manager is cast to its read-only interface so the car can be
                        // fetched by driver.CarId. Drivers whose car is not in the client model
                        // are skipped, because the driver key needs the car number.
                        Car car = ((Atom.Mvp.IReadOnlyDataManager<Int64, Car>)this.Mdl.CarManager).GetValue(driver.CarId);
                        if (car == null) continue;

                        // Existing driver records are matched by short name and car number, so the
                        // same driver in another car is a separate record.
                        DriverSelection selection = this.DriverSelectionMng().GetDriverSelection(driver.ShortName, car.CarNumber);

                        if (selection == null)
                        {
                            // Like LoadDriverSelections, this new entry sets CarNumber and CarId.
                            // Unlike it, it does not fall back to Order when ShortName is
                            // empty.
                            items.Add(new DriverSelection()
                            {
                                DriverShortName = driver.ShortName,
                                CarNumber = car.CarNumber,
                                CarId = car.Id,
                                DriverId = driver.Id,
                                EventId = car.EventId,
                            });
                        }
                        else
                        {
                            // Unlike the new-entry branch, this one does not rewrite CarId;
                            // LoadDriverSelections does refresh it.
                            selection.DriverId = driver.Id;
                            selection.EventId = car.EventId;
                            items.Add(selection);
                        }
                    }

                    if (items.Count <= 0) return;
                    SetDriverSelection(items);
                }
                else if (message == LorroRix.Client.IService.Constants.MessagesCarSelection.CARS_DELETED)
                {
                    // Deletions arrive as car ids, but the store deletes by car number, so each id
                    // is first resolved to its record and ids with no record are skipped.
                    LorroRix.ObjectData.WcfMessages.WcfMsgDeleteCars.Results res = args as LorroRix.ObjectData.WcfMessages.WcfMsgDeleteCars.Results;

                    if (res == null) return;
                    if (res.CarIds == null) return;

                    foreach (Int64 id in res.CarIds)
                    {
                        CarSelection selection = this.CarSelectionMng().GetCarSelection(id);
                        if (selection == null) continue;
                        this.DeleteCarSelection(selection.CarNumber);
                    }
                }
                else if (message == LorroRix.Client.IService.Constants.MessagesCarSelection.DRIVERS_DELETED)
                {
                    // Driver ids are resolved to their records in the same way, then deleted by
                    // short name plus car number.
                    LorroRix.ObjectData.WcfMessages.WcfMsgDeleteDrivers.Results res = args as LorroRix.ObjectData.WcfMessages.WcfMsgDeleteDrivers.Results;

                    if (res == null) return;
                    if (res.DriverIds == null) return;

                    foreach (Int64 id in res.DriverIds)
                    {
                        DriverSelection selection = this.DriverSelectionMng().GetDriverSelection(id);
                        if (selection == null) continue;
                        this.DeleteDriverSelection(selection.DriverShortName, selection.CarNumber);
                    }
                }
            }
            catch(Exception ex)
            {
                // Only the exception message is logged, prefixed with the type name and handler
                // name.
                this.Logger.Warn(this.GetType().Name + " : OnMvpMsgreceived : " + ex.Message );
            }
        }

        #endregion

        #region       Membres de IServiceCarSelection

        /// <inheritdoc/>
        public IEnumerable<CarSelection> GetAllCarSelection()
        {
            return CarSelectionMng().GetAllCarSelection();
        }

        /// <inheritdoc/>
        public IEnumerable<CarSelection> GetAllCarSelectionByEvent(Int64 eventId)
        {
            return CarSelectionMng().GetAllCarSelectionByEvent(eventId);
        }

        /// <inheritdoc/>
        public CarSelection GetCarSelection(string carNumber)
        {
            return CarSelectionMng().GetCarSelection(carNumber);
        }

        /// <inheritdoc/>
        public CarSelection GetCarSelection(long carId)
        {
            return CarSelectionMng().GetCarSelection(carId);
        }

        /// <inheritdoc/>
        public void SetCarSelection(IEnumerable<CarSelection> items)
        {
            // Null or empty input does nothing, so there is no write and no change message.
            if (items.IsNullOrEmpty()) return;

            foreach (CarSelection item in items)
                CarSelectionMng().SetCarSelection(item, true);

            // The write happens once, after all items are stored, rather than once per item.
            this.CarSelectionMng().WriteAsynchrone();

            // The change message is sent through Task.Run, so the caller does not wait for
            // subscribers, which may run after this method returns. SetDriverSelection sends its
            // message synchronously instead.
            Task.Run(() => this.SendMvpMsg(LorroRix.Client.IService.Constants.MessagesCarSelection.CAR_SELECTION_CHANGED, items));
        }

        /// <inheritdoc/>
        public void SetShowInGraph(string carNumber, bool value)
        {
            // This single-car toggle stores the record only when the value actually changes.
            // Unlike the list overload, it neither calls WriteAsynchrone nor sends
            // CAR_SELECTION_CHANGED.
            if (string.IsNullOrEmpty(carNumber)) return;
            CarSelection selection = this.FindOrCreateCarSelection(carNumber);
            if (selection == null) return;

            if (selection.ShowInGraph != value)
            {
                selection.ShowInGraph = value;
                this.CarSelectionMng().SetCarSelection(selection, true);
            }
        }

        /// <inheritdoc/>
        public void SetShowGhostCar(string carNumber, bool value)
        {
            // Works like the single-car SetShowInGraph, but for the ghost-car flag.
            if (string.IsNullOrEmpty(carNumber)) return;
            CarSelection selection = this.FindOrCreateCarSelection(carNumber);
            if (selection == null) return;

            if (selection.ShowGhostCar != value)
            {
                selection.ShowGhostCar = value;
                this.CarSelectionMng().SetCarSelection(selection, true);
            }
        }

        /// <inheritdoc/>
        public void SetShowInGraph(List<KeyValuePair<string, bool>> args)
        {
            // Collects only the selections whose flag changes and hands them to SetCarSelection as
            // one batch, which stores, writes and announces them. For example, two cars where one
            // already has the requested value give a batch of one.
            if (args.IsNullOrEmpty()) return;
            List<CarSelection> selections = new List<CarSelection>();

            foreach (var kvp in args)
            {
                CarSelection selection = this.FindOrCreateCarSelection(kvp.Key);
                if (selection == null) return;
                if (selection.ShowInGraph != kvp.Value)
                {
                    selection.ShowInGraph = kvp.Value;
                    selections.Add(selection);
                }
            }
            if (!selections.IsNullOrEmpty())
                this.SetCarSelection(selections);
        }

        /// <inheritdoc/>
        public void SetShowGhostCar(List<KeyValuePair<string, bool>> args)
        {
            // Uses the same batching as the list SetShowInGraph, applied to ShowGhostCar.
            if (args.IsNullOrEmpty()) return;
            List<CarSelection> selections = new List<CarSelection>();

            foreach (var kvp in args)
            {
                CarSelection selection = this.FindOrCreateCarSelection(kvp.Key);
                if (selection == null) return;
                if (selection.ShowGhostCar != kvp.Value)
                {
                    selection.ShowGhostCar = kvp.Value;
                    selections.Add(selection);
                }
            }
            if (!selections.IsNullOrEmpty())
                this.SetCarSelection(selections);
        }

        /// <inheritdoc/>
        public void DeleteCarSelection(string carNumber)
        {
            // Deletes by car number only, with no write call and no change message here.
            this.CarSelectionMng().DeleteCarSelection(carNumber);
        }

        /// <inheritdoc/>
        public void LoadCarSelections()
        {
            CarSelection selection;
            // The current event is read from the context selector each time the method is called.
            var eventId = Mdl.SrvContextSelector.CurrentEventId;

            // The reset runs on every load, even when no event is selected. With an eventId of 0
            // or less, nothing is reloaded after it.
            this.CarSelectionMng().ResetCarAndEventIds();
            if (eventId > 0)
            {
                var cars = Mdl.SrvCarDriver.GetAllCars(eventId, false);
                if (!cars.IsNullOrEmpty())
                {
                    foreach (var car in cars)
                    {
                        // Each car's record is matched by car number and refreshed with the
                        // event's car id, or created if missing. Records are stored with false as
                        // the second argument, whereas the batch updates pass true.
                        selection = this.CarSelectionMng().GetCarSelection(car.CarNumber);
                        if (selection != null)
                        {
                            selection.CarId = car.Id;
                            selection.EventId = eventId;
                        }
                        else
                            selection = new LorroRix.Client.ObjectData.Entities.CarSelection() { CarId = car.Id, CarNumber = car.CarNumber, EventId = eventId };

                        this.CarSelectionMng().SetCarSelection(selection, false);
                    }

                    // The write happens only when the event has cars.
                    this.CarSelectionMng().WriteAsynchrone();
                }
            }
        }

        #endregion

        #region       Membres de IServiceCarSelection drivers

        /// <inheritdoc/>
        public IEnumerable<DriverSelection> GetAllDriverSelection()
        {
            return DriverSelectionMng().GetAllDriverSelection();
        }

        /// <inheritdoc/>
        public IEnumerable<DriverSelection> GetAllDriverSelectionByEvent(Int64 eventId)
        {
            return DriverSelectionMng().GetAllDriverSelectionByEvent(eventId);
        }

        /// <inheritdoc/>
        public void SetDriverSelection(IEnumerable<DriverSelection> items)
        {
            if (items.IsNullOrEmpty()) return;

            foreach (DriverSelection item in items)
                DriverSelectionMng().SetDriverSelection(item, true);

            this.DriverSelectionMng().WriteAsynchrone();
            this.SendMvpMsg(LorroRix.Client.IService.Constants.MessagesDriversCars.DRIVER_SELECTION_CHANGED, items);
        }

        /// <inheritdoc/>
        public void DeleteDriverSelection(string shortName, string carNumber)
        {
            this.DriverSelectionMng().DeleteDriverSelection(shortName, carNumber);
        }

        /// <inheritdoc/>
        public void LoadDriverSelections()
        {
            DriverSelection selection;
            var eventId = Mdl.SrvContextSelector.CurrentEventId;

            this.DriverSelectionMng().ResetDriverAndEventIds();
            if (eventId > 0)
            {
                var cars = Mdl.SrvCarDriver.GetAllCars(eventId, false);
                // With no cars, this returns before WriteAsynchrone, after the reset has already
                // run.
                if (cars.IsNullOrEmpty()) return;

                foreach (var car in cars)
                {
                    // Drivers are fetched one car at a time, and a car with no drivers is skipped.
                    var drivers = Mdl.SrvCarDriver.GetAllDrivers(car.Id);

                    if (drivers.IsNullOrEmpty()) continue;

                    foreach (var driver in drivers)
                    {
                        String shortName = driver.ShortName;
                        // A driver with no short name is keyed by its Order instead; for example,
                        // Order 2 gives the key "2" under that car number.
                        if (shortName.IsNullOrEmpty())
                            shortName = driver.Order.ToString();

                        selection = this.DriverSelectionMng().GetDriverSelection(shortName, car.CarNumber);

                        // An existing record has all three ids refreshed, including CarId.
                        if (selection != null)
                        {
                            selection.DriverId = driver.Id;
                            selection.CarId = car.Id;
                            selection.EventId = eventId;
                        }
                        else
                            selection = new LorroRix.Client.ObjectData.Entities.DriverSelection() { DriverId = driver.Id, CarId = car.Id, DriverShortName = shortName, CarNumber = car.CarNumber, EventId = eventId };

                        this.DriverSelectionMng().SetDriverSelection(selection, false);
                    }
                }
                // The write happens once, after every driver of every car has been stored.
                this.DriverSelectionMng().WriteAsynchrone();
            }
        }

        #endregion
        #region       Privée / Interne

        private ICarSelectionManager CarSelectionMng()
        {
            return this.Mdl.CarSelectionManager;
        }

        /// <summary>
        /// Returns the stored selection for the number, or else a new, not yet stored record for
        /// the current event's car with that number, which the caller must pass to the manager to
        /// keep. Returns null for an empty number or for a number with no car in the current event.
        /// </summary>
        private CarSelection FindOrCreateCarSelection(string carNumber)
        {
            if (String.IsNullOrEmpty(carNumber)) return null;

            CarSelection selection = this.GetCarSelection(carNumber);
            if (selection == null)
            {
                var eventId = Mdl.SrvContextSelector.CurrentEventId;
                var car = Mdl.CarManager.GetCarByEventAndCarNumber(eventId, carNumber);

                if (car == null) return null;

                selection = new CarSelection() { CarId = car.Id, EventId = eventId, CarNumber = carNumber };

            }
            return selection;
        }

        private IDriverSelectionManager DriverSelectionMng()
        {
            return this.Mdl.DriverSelectionManager;
        }

        #endregion
    }
}
