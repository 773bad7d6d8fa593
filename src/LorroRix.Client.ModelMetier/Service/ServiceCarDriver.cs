/*
 * Builds car, driver, driving-time and graph view models for the current event, resolves the
 * colours they display, sends WCF requests that fetch, set and delete cars and drivers, and works
 * out ghost offsets for a car's class. Data is read from the car and driver managers and from
 * calculation results held by the model (Mdl), and each view-model builder takes the same steps:
 * get the cars, get each car's drivers, find the driver of the current stint, then pick a colour
 * through GetCarLocalColor and GetDisplayCarColor. The only state of its own is the comparer used
 * to sort results by car number; everything else comes from the shared model. Failures are logged
 * as warnings, and the caller then gets null, an empty list or nothing, depending on the method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Atom.Core;
using Atom.Mvp;
using LorroRix.IService.DataManager;
using LorroRix.ModelMetier;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.IService.DataManager;
using LorroRix.ObjectData;
using LorroRix.StaticData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.Client.ObjectData.Helpers;

namespace LorroRix.Client.ModelMetier.Service
{
    /// <summary>
    /// ServiceCarDriver
    /// </summary>
    public class ServiceCarDriver : Service<LorroRixClientModel>, IServiceCarDriver, Atom.Mvp.IService
    {
        /// <summary>
        /// Comparer passed to OrderBy in GetCurrentCarViewModels and
        /// GetCurrentGraphCarDriverViewModels, so both lists are sorted by CarNumber in the same
        /// way.
        /// </summary>
        private AlphanumComparator carNumberComparer = new AlphanumComparator();

        /// <summary>
        /// Ctor
        /// </summary>
        public ServiceCarDriver()
        {
        }

        /// <summary>
        /// The car manager.
        /// </summary>
        public ICarManager CarMng
        {
            get
            {
                return base.Mdl.CarManager;
            }
        }
        /// <summary>
        /// The driver manager.
        /// </summary>
        public IDriverManager DriverMng
        {
            get
            {
                return base.Mdl.DrvManager;
            }
        }

        public IDataStreamConfigManager DataStreamConfigManager
        {
            get
            {
                return base.Mdl.DataStreamConfigManager;
            }
        }


        /// <summary>
        /// Get color locale of car
        /// </summary>
        /// <param name="carNumber">Car number</param>
        /// <returns>Car color or 'null' if there is no color</returns>
        public string GetCarLocalColor(string carNumber)
        {
            // A null or empty car number returns null at once, without reading the configuration.
            if (String.IsNullOrEmpty(carNumber))
            {
                return null;
            }
            // Local colours are keyed by car number and looked up as exact keys. A null dictionary
            // is treated the same as a missing entry, so both give null.
            SerializableDictionary<string, string> colorDic = this.Mdl.SrvClientConfig.ConfigMng.LocalCarColors;
            if (colorDic != null && colorDic.TryGetValue(carNumber, out string res))
            {
                return res;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Get the display colors for a car view model
        /// </summary>
        public (string carColor, string fontColor, string ghostColor, string ghostFontColor, string darkCarColor, string lightCarColor, string lightGhostColor, string darkGhostColor) GetViewModelCarColors(CarViewModel carVm)
        {
            // Car and font colours come from Color.ToString, which gives "#AARRGGBB" strings for
            // WPF colours.
            System.Windows.Media.Color colorCar = carVm.CarColorDisplay;
            string carColor = colorCar.ToString();
            colorCar = carVm.ForeColor;
            string fontColor = colorCar.ToString();
            // The car colour is shifted by 0.25 for darkCarColor and by -0.05 for lightCarColor.
            // The ghost pair below uses the same two factors on the fixed ghost colour: 0.25 for
            // lightGhostColor and -0.05 for darkGhostColor.
            string darkgoldColor = CarColorHelper.ChangeColorBrightness(carColor, 0.25f);
            string lightgoldColor = CarColorHelper.ChangeColorBrightness(carColor, -0.05f);
            string lightgreenColor = CarColorHelper.ChangeColorBrightness("#00775B", 0.25f);
            string darkgreenColor = CarColorHelper.ChangeColorBrightness("#00775B", -0.05f);
            string ghostColor = "#00775B";
            // ConvertFromString returns object, so the cast is needed; GetForeColor then gives the
            // font colour to draw on the fixed ghost colour.
            colorCar = CarColorHelper.GetForeColor((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#00775B"));
            string ghostFontColor = colorCar.ToString();

            // The tuple positions match the element names: the car colour's 0.25 and -0.05 results
            // fill darkCarColor and lightCarColor, and the ghost's fill lightGhostColor and
            // darkGhostColor.
            return (carColor, fontColor, ghostColor, ghostFontColor, darkgoldColor, lightgoldColor, lightgreenColor, darkgreenColor);
        }

        /// <summary>
        /// Get all current cars related to the current event
        /// </summary>
        /// <param name="includeSafetyCars">Include safety cars</param>
        /// <returns>Format array</returns>
        public IEnumerable<CarViewModel> GetCurrentCarViewModels(bool includeSafetyCars = false)
        {
            // Any exception is logged and null is returned, whereas an event with no cars returns
            // an empty list, so callers must handle both cases.
            try
            {
                List<CarViewModel> list = new List<CarViewModel>();

                // We need to get informations
                IList<Car> cars = GetAllCars(base.Mdl.SrvContextSelector.CurrentEventId, includeSafetyCars);
                // With no cars the empty list is returned unsorted, as a List rather than an
                // array.
                if (cars.IsNullOrEmpty())
                {
                    return list;
                }
                foreach (Car car in cars)
                {
                    IEnumerable<Driver> drivers = this.GetAllDrivers(car.Id);

                    Client.ObjectData.Calculation.CalculationResult calculResult = this.Mdl.CalculByCarResultManager.GetCalculationResult(car.Id);
                    // The loop does not stop at the first match, so if several stints are flagged
                    // current, the last one with a DriverId wins. A current stint with a null
                    // DriverId keeps whatever value was found earlier.
                    long carInStintDriverId = 0;
                    if (calculResult != null && calculResult.StintResults != null)
                    {
                        foreach (var stint in calculResult.StintResults)
                        {
                            if (stint.IsCurrentStint)
                            {
                                if(stint.DriverId !=null)
                                {
                                    carInStintDriverId = stint.DriverId.Value;
                                }
                            }
                        }
                    }
                    // Without a current-stint driver the car's first driver is used; if the car
                    // has no drivers either, CurrentCarDriverId stays 0.
                    if (carInStintDriverId <= 0 && !drivers.IsNullOrEmpty())
                    {
                        carInStintDriverId = drivers.First().Id;
                    }
                    // The display colour comes from the car's own colour and category, while the
                    // local colour is passed on separately.
                    CarViewModel carVm = new CarViewModel(car, GetDisplayCarColor(car.Id,car.Color, car.Category), GetCarLocalColor(car.CarNumber), drivers);
                    carVm.CurrentCarDriverId = carInStintDriverId;
                    list.Add(carVm);
                }
                // For example, numbers "10", "2" and "1A" are reordered by the comparer rather
                // than left in manager order, and the result is materialised as an array.
                return list.OrderBy(car => car.CarNumber, carNumberComparer).ToArray();
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(ex);
                return null;
            }
        }

        /// <summary>
        /// Get the view model of a given car
        /// </summary>
        /// <param name="carId">The ID of the car</param>
        /// <returns>The car view model (null if not found)</returns>
        public CarViewModel GetCurrentCarViewModel(long carId)
        {
            // Same steps as one iteration of GetCurrentCarViewModels; null is returned both for an
            // unknown car id and for any exception.
            try
            {
                Car car = this.CarMng.GetValue(carId);
                if (car == null)
                {
                    return null;
                }

                IEnumerable<Driver> drivers = GetAllDrivers(car.Id);
                Client.ObjectData.Calculation.CalculationResult calculResult = this.Mdl.CalculByCarResultManager.GetCalculationResult(car.Id);
                long carInStintDriverId = 0;
                if (calculResult != null && calculResult.StintResults != null)
                {
                    foreach (var stint in calculResult.StintResults)
                    {
                        if (stint.IsCurrentStint)
                        {
                            if (stint.DriverId != null)
                            {
                                carInStintDriverId = stint.DriverId.Value;
                            }
                        }
                    }
                }

                if (carInStintDriverId <= 0 && !drivers.IsNullOrEmpty())
                {
                    carInStintDriverId = drivers.First().Id;
                }
                return new CarViewModel(car, GetDisplayCarColor(car.Id, car.Color, car.Category), GetCarLocalColor(car.CarNumber),drivers) { CurrentCarDriverId = carInStintDriverId };
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(ex);
                return null;
            }
        }

        /// <summary>
        /// The colour is chosen in this order: the car's own colour, then the local class colour,
        /// then the ClassColor of the class with that name in the current event, then
        /// LorroRixConstantes.DefaultCarColor. An empty class name is first replaced by
        /// Class.DEFAULTCLASSNAME, which matches how AskSetCars stores the default class as null.
        /// </summary>
        public string GetDisplayCarColor(long carId,String carColor, String carClass)
        {
            if(string.IsNullOrEmpty(carClass))
            {
                carClass = Class.DEFAULTCLASSNAME;
            }

            // A negative car id follows the same chain, but every result, including an explicit
            // car colour, is passed through CarColorHelper.ConvertToGhostColor. For example, id -3
            // with no car colour and a local class colour X returns ConvertToGhostColor(X).
            if (carId < 0)
            {
                if (!string.IsNullOrEmpty(carColor))
                {
                    return CarColorHelper.ConvertToGhostColor(carColor);
                }
                string Classcolor = LorroRixConstantes.DefaultCarColor;
                string ColorClassLocal = this.Mdl.SrvClass.GetClassLocalColor(carClass);
                if(!String.IsNullOrEmpty(ColorClassLocal))
                {
                    Classcolor = ColorClassLocal;
                }
                else
                {
                    LorroRix.ObjectData.Class classForColorFound = String.IsNullOrEmpty(carClass) ? null : this.Mdl.SrvClass.GetClassByEventAndName(this.Mdl.SrvContextSelector.CurrentEventId, carClass);
                    if(!String.IsNullOrEmpty(classForColorFound?.ClassColor))
                    {
                        Classcolor = classForColorFound.ClassColor;
                    }
                }
                return CarColorHelper.ConvertToGhostColor(Classcolor);
            }
            else
            {
                // A non-negative id returns the chosen colour unchanged.
                if (!string.IsNullOrEmpty(carColor))
                {
                    return carColor;
                }
                String Classcolor = LorroRixConstantes.DefaultCarColor;
                String ColorClassLocal = this.Mdl.SrvClass.GetClassLocalColor(carClass);
                if (!String.IsNullOrEmpty(ColorClassLocal))
                {
                    Classcolor = ColorClassLocal;
                }
                else
                {
                    LorroRix.ObjectData.Class classForColorFound = String.IsNullOrEmpty(carClass) ? null : this.Mdl.SrvClass.GetClassByEventAndName(this.Mdl.SrvContextSelector.CurrentEventId, carClass);
                    if (!String.IsNullOrEmpty(classForColorFound?.ClassColor))
                    {
                        Classcolor = classForColorFound.ClassColor;
                    }
                }
                return Classcolor;
            }
        }

        /// <summary>
        /// Get the display color for a driver - Driver color or if empty the color of the car
        /// </summary>
        /// <returns></returns>
        public String GetDisplayDriverColor(String carColor, String driverColor)
        {
            // The driver colour wins whenever it is non-empty; otherwise carColor is returned as
            // given, null included.
            if (!string.IsNullOrEmpty(driverColor))
            {
                return driverColor;
            }

            return carColor;
        }

        public void AskAllCars(long eventId)
        {
            try
            {
                 // This request only sends the message and returns no data; a send failure is
                 // logged and swallowed.
                 this.Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgGetAllCars(eventId));
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(ex);
            }
        }

        /// <summary>
        /// A null or empty input sends nothing.
        /// </summary>
        public void AskSetCars(IEnumerable<Car> cars)
        {
            if (cars.IsNullOrEmpty())
            {
                return;
            }

            foreach (Car car in cars)
            {
                // Cars are normalised in place, so the caller's Car objects are changed.
                car.CarNumber = car.CarNumber.Trim();

                car.Category = car.Category?.Trim();
                // A category equal to Class.DEFAULTCLASSNAME (ignoring case) is stored as null.
                // Readers such as GetAllGhosts and GetDisplayCarColor map an empty category back
                // to the default class, so both forms resolve the same way.
                if (!string.IsNullOrEmpty(car.Category) && car.Category.Equals(Class.DEFAULTCLASSNAME, StringComparison.InvariantCultureIgnoreCase))
                {
                    car.Category = null;
                }
            }

            try
            {
                // The model's InstanceID goes with the cars, and the message is sent through
                // SendWcfMsgSynchrone, unlike the get-all requests, which use SendWcfMsg.
                WcfMsgSetCars msg = new WcfMsgSetCars(new WcfMsgSetCars.Arguments(cars.ToArray(), this.Mdl.InstanceID));
                this.Mdl.SrvWcfClient.SendWcfMsgSynchrone(msg);
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(ex);
            }
        }

        public void AskDeleteCars(IEnumerable<Int64> ids)
        {
            // Nothing is sent for null or empty ids; failures are logged and not rethrown.
            if (ids.IsNullOrEmpty())
            {
                return;
            }

            try
            {
                WcfMsgDeleteCars msg = new WcfMsgDeleteCars(new WcfMsgDeleteCars.Arguments(ids.ToArray(), this.Mdl.InstanceID));
                this.Mdl.SrvWcfClient.SendWcfMsgSynchrone(msg);
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(ex);
            }
        }

        /// <summary>
        /// This is a thin pass-through to the car manager; includeSafetyCars defaults to false.
        /// </summary>
        public IList<Car> GetAllCars(long eventId, bool includeSafetyCars = false)
        {
            return this.CarMng.GetAllCarsByEvent(eventId, includeSafetyCars);
        }

        public IEnumerable<String> GetAllCarClassInMyTeamEvent(long eventId)
        {
            return this.CarMng.GetAllCarClassInMyTeamEvent(eventId);
        }

        /// <summary>
        /// Ask all drivers
        /// </summary>
        public void AskAllDrivers(long eventId)
        {
            try
            {
                // Like AskAllCars, only the request is sent here, and errors are logged.
                this.Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgGetAllDrivers(eventId));
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(ex);
            }
        }

        /// <summary>
        /// Ask to set drivers
        /// </summary>
        /// <param name="drivers">Drivers to set</param>
        public void AskSetDrivers(IEnumerable<Driver> drivers)
        {
            // Drivers are sent as given, without the trimming and category clean-up that
            // AskSetCars applies to cars.
            if (drivers.IsNullOrEmpty())
            {
                return;
            }

            try
            {
                WcfMsgSetDrivers msg = new WcfMsgSetDrivers(new WcfMsgSetDrivers.Arguments(drivers.ToArray(), this.Mdl.InstanceID));
                this.Mdl.SrvWcfClient.SendWcfMsgSynchrone(msg);
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(ex);
            }
        }

        /// <summary>
        /// Ask to delete drivers
        /// </summary>
        /// <param name="ids">The IDs of the drivers</param>
        public void AskDeleteDrivers(IEnumerable<Int64> ids)
        {
            // Nothing is sent for null or empty ids; otherwise the ids and InstanceID go through
            // SendWcfMsgSynchrone.
            if (ids.IsNullOrEmpty())
            {
                return;
            }

            try
            {
                WcfMsgDeleteDrivers msg = new WcfMsgDeleteDrivers(new WcfMsgDeleteDrivers.Arguments(ids.ToArray(), this.Mdl.InstanceID));
                this.Mdl.SrvWcfClient.SendWcfMsgSynchrone(msg);
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(ex);
            }
        }

        /// <summary>
        /// Get all drivers from a given car
        /// </summary>
        /// <param name="carId">The ID of the car</param>
        /// <returns>The array of drivers (empty if not found)</returns>
        public IEnumerable<Driver> GetAllDrivers(long carId)
        {
            // This is the per-car lookup used by every view-model builder in this class.
            return this.DriverMng.GetAllDriversByCar(carId);
        }

        /// <summary>
        /// Get all drivers from all given cars ids
        /// </summary>
        /// <param name="carIds">The IDs of the cars</param>
        /// <returns>The array of drivers (null if no car ID is given)</returns>
        public IEnumerable<Driver> GetAllDriversByCarIds(IEnumerable<long> carIds)
        {
            // Null or empty input returns null, while valid ids with no drivers return an empty
            // list.
            if(carIds.IsNullOrEmpty())
            {
                return null;
            }
            List<Driver> drivers = new List<Driver>();

            // Cars with no drivers are skipped, and a repeated car id adds its drivers again.
            foreach (long carId in carIds)
            {
                IEnumerable<Driver> drv = this.GetAllDrivers(carId);
                if (!drv.IsNullOrEmpty())
                {
                    drivers.AddRange(drv);
                }
            }
            return drivers;
        }

        public DrivingTimeViewModel GetDrivingTimeViewModel(long driverId)
        {
            // Each guard returns null: a non-positive id, an unknown driver, and a driver whose
            // car is unknown.
            if (driverId <= 0)
            {
                return null;
            }
            Driver driver = this.DriverMng.GetDriver(driverId);
            if (driver == null)
            {
                return null;
            }

            Car car = this.CarMng.GetValue(driver.CarId);
            if (car == null)
            {
                return null;
            }

            // A car only counts as marked when it is watched and the strategy engine instance type
            // is not Not_Defined.
            bool isCarMaked = car.Watch && (this.Mdl.SrvClientConfig.ConfigMng.StrategyEngineInstanceType !=StrategyEngineInstanceType.Not_Defined);
 
            // A local colour for the car number replaces car.Color before GetDisplayCarColor runs,
            // so for negative car ids it is also turned into a ghost colour. Both calls go through
            // the model's SrvCarDriver rather than this instance.
            string carColor = this.Mdl.SrvCarDriver.GetCarLocalColor(car.CarNumber);

            var viewmodelColorCar = this.Mdl.SrvCarDriver.GetDisplayCarColor(car.Id, !String.IsNullOrEmpty(carColor) ? carColor : car.Color, car.Category);
            // The view model is tied to the current session id and gets the driver's race
            // parameters and the marked flag.
            DrivingTimeViewModel vm = new DrivingTimeViewModel(this.Mdl.SrvContextSelector.CurrentSessionId, car, viewmodelColorCar, driver, this.Mdl.SrvRaceParameters.GetDriverParameters(driverId), isCarMaked);
            Client.ObjectData.Calculation.CalculationResult calculationResult = this.Mdl.CalculByCarResultManager.GetCalculationResult(car.Id);
            // Driving times are filled in only when the car's calculation result has an entry for
            // this driver; otherwise the view model keeps what its constructor set.
            if (calculationResult != null && calculationResult.DriverResults != null)
            {
                if (calculationResult.DriverResults.TryGetValue(driverId, out Client.ObjectData.Calculation.DriverResult driverres))
                {
                    vm.UpdateDrivingTimes(driverres, this.Mdl.SrvRaceTime.CurrentRaceTimeFilter);
                }
            }
            return vm;
        }

        public IEnumerable<DrivingTimeViewModel> GetCurrentSessionDrivingTimeViewModels()
        {
            try
            {
                List<DrivingTimeViewModel> list = new List<DrivingTimeViewModel>();
                // Safety cars are excluded, because false is passed for includeSafetyCars.
                IList<long> idsCar = CarMng.GetAllCarIdsByEvent(this.Mdl.SrvContextSelector.CurrentEventId, false);
                IEnumerable<Driver> drivers = DriverMng.GetAllDriversByCars(idsCar);
                
                if(drivers.IsNullOrEmpty())
                {
                    return list;
                }

                foreach(Driver driver in drivers)
                {
                    // Each driver goes through GetDrivingTimeViewModel, which looks up the driver
                    // and car again; drivers for which it returns null are left out.
                    DrivingTimeViewModel vm = GetDrivingTimeViewModel(driver.Id);
                    if(vm !=null)
                    {
                        list.Add(vm);
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                // Unlike the car lists, a failure here returns an empty list rather than null.
                this.Mdl.Logger.Warn(ex);
                return new List<DrivingTimeViewModel>();
            }
        }

        /// <summary>
        /// Get all current cars related to the current event - With integration of driver name
        /// </summary>
        /// <returns>Format array</returns>
        public IEnumerable<GraphCarDriverViewModel> GetCurrentGraphCarDriverViewModels(bool driversMode=false)
        {
            try
            {
                List<GraphCarDriverViewModel> list = new List<GraphCarDriverViewModel>();

                // We need to get informations
                IList<Car> cars = GetAllCars(base.Mdl.SrvContextSelector.CurrentEventId, false);
                if (cars.IsNullOrEmpty())
                {
                    return list;
                }
                foreach (Car car in cars)
                {
                    // The local colour by car number takes precedence over car.Color, as in
                    // GetDrivingTimeViewModel.
                    string carColor = this.Mdl.SrvCarDriver.GetCarLocalColor(car.CarNumber);

                    var viewmodelColorCar = this.Mdl.SrvCarDriver.GetDisplayCarColor(car.Id, !String.IsNullOrEmpty(carColor) ? carColor : car.Color, car.Category);
                    IEnumerable<Driver> drivers = GetAllDrivers(car.Id);
                    // In drivers mode there is one entry per driver whose NoPitApi is false, so a
                    // car can appear several times or not at all. Otherwise there is one entry per
                    // car, paired with its current driver.
                    if(driversMode)
                    {
                        foreach(Driver d in drivers.Where(d=> !d.NoPitApi))
                        {
                            GraphCarDriverViewModel vmDriver = new GraphCarDriverViewModel(d,car,viewmodelColorCar);
                            list.Add(vmDriver);
                        }
                    }
                    else
                    {
                        Client.ObjectData.Calculation.CalculationResult calculResult = this.Mdl.CalculByCarResultManager.GetCalculationResult(car.Id);
                        long carInStintDriverId = 0;
                        if (calculResult != null && calculResult.StintResults != null)
                        {
                            foreach (var stint in calculResult.StintResults)
                            {
                                if (stint.IsCurrentStint)
                                {
                                    if (stint.DriverId != null)
                                    {
                                        carInStintDriverId = stint.DriverId.Value;
                                    }
                                }
                            }
                        }

                        Driver theDriver = null;
                        // With no current-stint driver, the first driver is used. If the stint's
                        // driver id is not among the car's drivers, theDriver stays null, whereas
                        // GetCurrentCarViewModels would keep that id.
                        if (carInStintDriverId <= 0)
                        {
                            theDriver = drivers?.FirstOrDefault();
                        }
                        else
                        {
                            theDriver = drivers?.FirstOrDefault(d => d.Id == carInStintDriverId);
                        }
                        GraphCarDriverViewModel carVm = new GraphCarDriverViewModel(car,viewmodelColorCar,theDriver);
                        list.Add(carVm);
                    }
                }
                // OrderBy is stable, so in drivers mode the entries for one car keep the order in
                // which GetAllDrivers returned them.
                return list.OrderBy(car => car.CarNumber, carNumberComparer).ToArray();
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(ex);
                return null;
            }
        }

        #region Ghost
        /// <summary>
        /// Get all ghosts of the class of a given car, with the offsets set on the car
        /// </summary>
        /// <param name="carId">The ID of the car</param>
        /// <returns>An array of ghosts</returns>
        public IEnumerable<Ghost> GetAllGhosts(long carId)
        {
            // The result is never null; a missing car, class or class ghost list gives an empty
            // list.
            List<Ghost> ghosts = new List<Ghost>();
            Car car = this.CarMng.GetValue(carId);
            if (car != null)
            {
                // An empty category is looked up as Class.DEFAULTCLASSNAME in the current event.
                String category = String.IsNullOrEmpty(car.Category) ? Class.DEFAULTCLASSNAME : car.Category;
                Class cat = base.Mdl.SrvClass.GetClassByEventAndName(this.Mdl.SrvContextSelector.CurrentEventId, category);
                if (cat != null && !cat.Ghosts.IsNullOrEmpty())
                {
                    // Select(g => g) copies references only, so the list holds the class's own
                    // Ghost objects, and the offsets written below change those objects.
                    ghosts.AddRange(cat.Ghosts.Select(g => g));
                    //integration of the specifical car : find the same ghost to apply data from car
                    if (!car.Ghosts.IsNullOrEmpty())
                    {
                        foreach (Ghost cghost in car.Ghosts)
                        {
                            // Ghosts are matched on ShortName with ordinal equality; a car ghost whose
                            // name matches no class ghost is ignored, and when names repeat only
                            // the first class ghost gets the offset.
                            Ghost ghCible = ghosts.FirstOrDefault(g => g.ShortName == cghost.ShortName);
                            if (ghCible != null)
                            {
                                // The car's OffsetTime is copied even when it is null, which
                                // clears the offset on the matched ghost.
                                ghCible.OffsetTime = cghost.OffsetTime;
                            }
                        }
                    }
                }
            }
                return ghosts;
        }

        /// <summary>
        /// Get offset for ghost of the class of a given car, overridden by the car's own offset if set
        /// </summary>
        /// <param name="carId">The ID of the car</param>
        /// <param name="ghostName">The ghost name</param>
        /// <returns>The ghost offset</returns>
        public double GetGhostOffset(long carId, String ghostName)
        {
            // A non-positive car id or an empty ghost name gives 0, so negative car ids never get
            // an offset here.
            if (carId <= 0 || String.IsNullOrEmpty(ghostName))
            {
                return 0;
            }

            Car car = this.CarMng.GetValue(carId);
            Ghost ghost = null;
            if (car != null)
            {
                String category = String.IsNullOrEmpty(car.Category) ? Class.DEFAULTCLASSNAME : car.Category;
                Class cat = base.Mdl.SrvClass.GetClassByEventAndName(this.Mdl.SrvContextSelector.CurrentEventId, category);
                if (cat != null && !cat.Ghosts.IsNullOrEmpty())
                {
                    // The ghost must exist in the car's class, or 0 is returned even if the car
                    // itself has a ghost of that name.
                    ghost = cat.Ghosts.FirstOrDefault(g => g.ShortName == ghostName);
                    if (ghost != null)
                    {
                        // The class offset, with null read as 0, is the default. A car ghost of
                        // the same name overrides it only when its offset has a value: class 1.5
                        // and car 2.0 give 2.0, while class 1.5 and car null give 1.5.
                        double value = ghost.OffsetTime.GetValueOrDefault();
                        if (!car.Ghosts.IsNullOrEmpty())
                        {
                            ghost = car.Ghosts.FirstOrDefault(g => g.ShortName == ghostName);
                            if (ghost != null)
                            {
                                if (ghost.OffsetTime.HasValue)
                                {
                                    value = ghost.OffsetTime.Value;
                                }
                            }
                        }
                        return value;
                    }
                }
            }

            // This covers an unknown car, a missing class or ghost list, and a name that matches
            // no class ghost.
            return 0;
        }
        #endregion

    }
}
