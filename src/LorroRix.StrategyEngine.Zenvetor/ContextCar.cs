/*
 * Holds one car's analysis context: the source car, its parameters and variables, and lazily
 * created extended lap and driver entries keyed by lap number and driver id. CreateCarsContext
 * builds one context per non-null car. Each constructor registers the car's known drivers before
 * applying per-driver custom values. Parameters are then generated before variables, so Param and
 * Var stay null until that factory finishes. SetLap and SetDriver feed provider data into the
 * extended maps, creating entries on first use.
 */
using System.Collections.Generic;
using LorroRix.StrategyEngine.ISe.Model;
using LorroRix.StrategyEngine.Core;

namespace LorroRix.StrategyEngine.Zenvetor
{
    internal class ContextCar
    {
        /// <summary>
        /// c must be non-null; the constructor reads c.Drivers and, through DriversParameters,
        /// CarObj.Id.
        /// </summary>
        public ContextCar(ISeCar c)
        {
            CarObj = c;
            ExtendedLapsInfo = new Dictionary<int, LapEx>();
            ExtendedDriversInfo = new Dictionary<long, DriverEx>();

            // try to retrieve existing drivers from provider
            if (c.Drivers != null)
            {
                foreach (var item in c.Drivers)
                {
                    SetDriver(item);
                }
            }

            // if after iSe alternating drivers existing and retrieved, override driver parameters by customValue
            DriversParameters();
        }

        /// <summary>
        /// Applies stored custom values to at most the first three drivers, taken in the order
        /// ExtendedDriversInfo's keys enumerate; any further drivers are left as they are. Each
        /// lookup is keyed by the car id. A missing value leaves pace and stint count at 0 and
        /// choice at "Auto". Can be called again to refresh values after drivers are added.
        /// </summary>
        public void DriversParameters()
        {
            // update pace and stints for every existing or retrieved where customValue
            var driverList = ExtendedDriversInfo;
            // Keys are copied into a list so positions 0, 1 and 2 can be indexed.
            var listIdDrivers = new List<long>(driverList.Keys);

            if (listIdDrivers.Count > 0)
            {
                // with driver id
                long driverId1 = listIdDrivers[0];
                var customValue = ManagerCustomValues.Instance.GetCustomValue("Driver1PaceManual", CarObj.Id, 0);
                driverList[driverId1].PaceManual = customValue?.NumberValue ?? 0;
                customValue = ManagerCustomValues.Instance.GetCustomValue("Driver1PaceChoice", CarObj.Id, 0);
                driverList[driverId1].PaceChoice = customValue?.StringValue ?? "Auto";
                customValue = ManagerCustomValues.Instance.GetCustomValue("Driver1StintsManual", CarObj.Id, 0);
                // The number value is converted to int; a missing custom value gives 0.
                driverList[driverId1].NbConsecutiveStintManual = (int?)customValue?.NumberValue ?? 0;
                customValue = ManagerCustomValues.Instance.GetCustomValue("Driver1StintsChoice", CarObj.Id, 0);
                driverList[driverId1].NbConsecutiveStintChoice = customValue?.StringValue ?? "Auto";
            }

            if (listIdDrivers.Count > 1)
            {

                long driverId2 = listIdDrivers[1];
                var customValue = ManagerCustomValues.Instance.GetCustomValue("Driver2PaceManual", CarObj.Id, 0);
                driverList[driverId2].PaceManual = customValue?.NumberValue ?? 0;
                customValue = ManagerCustomValues.Instance.GetCustomValue("Driver2PaceChoice", CarObj.Id, 0);
                driverList[driverId2].PaceChoice = customValue?.StringValue ?? "Auto";
                customValue = ManagerCustomValues.Instance.GetCustomValue("Driver2StintsManual", CarObj.Id, 0);
                driverList[driverId2].NbConsecutiveStintManual = (int?)customValue?.NumberValue ?? 0;
                customValue = ManagerCustomValues.Instance.GetCustomValue("Driver2StintsChoice", CarObj.Id, 0);
                driverList[driverId2].NbConsecutiveStintChoice = customValue?.StringValue ?? "Auto";
            }

            if (listIdDrivers.Count > 2)
            {

                long driverId3 = listIdDrivers[2];
                var customValue = ManagerCustomValues.Instance.GetCustomValue("Driver3PaceManual", CarObj.Id, 0);
                driverList[driverId3].PaceManual = customValue?.NumberValue ?? 0;
                customValue = ManagerCustomValues.Instance.GetCustomValue("Driver3PaceChoice", CarObj.Id, 0);
                driverList[driverId3].PaceChoice = customValue?.StringValue ?? "Auto";
                customValue = ManagerCustomValues.Instance.GetCustomValue("Driver3StintsManual", CarObj.Id, 0);
                driverList[driverId3].NbConsecutiveStintManual = (int?)customValue?.NumberValue ?? 0;
                customValue = ManagerCustomValues.Instance.GetCustomValue("Driver3StintsChoice", CarObj.Id, 0);
                driverList[driverId3].NbConsecutiveStintChoice = customValue?.StringValue ?? "Auto";
            }
        }

        public ISeCar CarObj { get; private set; }
        public VariablesCar Var { get; private set; }
        public ParametersCar Param { get; private set; }

        public Dictionary<int, LapEx> ExtendedLapsInfo { get; private set; }
        public Dictionary<long, DriverEx> ExtendedDriversInfo { get; private set; }

        /// <summary>
        /// Null cars are skipped, so the returned list can be shorter than the input.
        /// </summary>
        public static List<ContextCar> CreateCarsContext(IEnumerable<ISeCar> cars, ContextGlobal globalCtx)
        {
            var carsCtx = new List<ContextCar>();
            foreach (var c in cars) {
                if (c != null) {
                    var carCtx = new ContextCar(c);
                    // Parameters are generated before variables, so VariablesCar receives this
                    // context with Param already set.
                    carCtx.GenerateParameters(globalCtx);
                    
                    carCtx.GenerateVariables(globalCtx);
                    
                    carsCtx.Add( carCtx );
                }
            }
            return carsCtx;
        }

        private void GenerateParameters(ContextGlobal globalCtx) {
            Param = new ParametersCar(this, globalCtx);
        }

        private void GenerateVariables(ContextGlobal globalCtx) {
            Var = new VariablesCar(this, globalCtx);
        }

        /// <summary>
        /// Lap numbers of zero or below are ignored; a second call for the same lap number replaces
        /// the stored base lap.
        /// </summary>
        public void SetLap(ISeLap l)
        {
            int lapNum = l.LapNumber;
            if (lapNum > 0) {
                GetLapEx(lapNum).SetBaseLap(l);
            }
        }

        /// <summary>
        /// Creates and registers the entry on first request, so each lap number maps to exactly one
        /// LapEx.
        /// </summary>
        private LapEx GetLapEx(int lapNum)
        {
            LapEx lapEx = null;
            if (!ExtendedLapsInfo.TryGetValue(lapNum, out lapEx)) {
                lapEx = new LapEx(lapNum, this);
                ExtendedLapsInfo.Add(lapEx.LapNumber, lapEx);
            }
            return lapEx;
        }

        /// <summary>
        /// Driver ids of zero or below are ignored; repeating an id replaces the base driver on the
        /// existing entry.
        /// </summary>
        public void SetDriver(ISeDriver driver)
        {
            long driverId = driver.Id;
            if(driverId > 0)
            {
                GetDriverEx(driverId).SetBaseDriver(driver);
            }
        }

        /// <summary>
        /// Same lazy create-and-register pattern as GetLapEx, keyed by driver id.
        /// </summary>
        private DriverEx GetDriverEx(long driverId)
        {
            DriverEx driverEx;
            if(!ExtendedDriversInfo.TryGetValue(driverId, out driverEx))
            {
                driverEx = new DriverEx(driverId, this);
                ExtendedDriversInfo.Add(driverEx.driverId, driverEx);
            }
            return driverEx;
        }

    }
}
