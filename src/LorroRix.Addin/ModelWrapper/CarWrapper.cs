/*
 * Builds the lookup that ModelWrapperBase uses to read values from a Car: each string key is
 * paired with a flag and a getter lambda. Top-level keys are the Car property names, nested car
 * settings use "CarParameters." keys, and five driver slots get "Driver1." to "Driver5." keys. The
 * flag is true only for CarNumber, Class, TeamName and the Name of the first three driver slots.
 */
using Atom.Office.AddIn.Utils;

using LorroRix.Client.WebApiProxy;

namespace LorroRix.Addin.ModelWrapper
{
    public class CarWrapper : ModelWrapperBase<Car>
    {
        protected override void BuildPropertiesMapping()
        {
            PropertiesMapping.Add(nameof(Car.Id), (false, l => l.Id));
            PropertiesMapping.Add(nameof(Car.Color), (false, l => l.Color));
            PropertiesMapping.Add(nameof(Car.CarNumber), (true, l => l.CarNumber));
            PropertiesMapping.Add(nameof(Car.Class), (true, l => l.Class));
            PropertiesMapping.Add(nameof(Car.DefaultLapTime), (false, l => l.DefaultLapTime));
            PropertiesMapping.Add(nameof(Car.IsEnemyToFollow), (false, l => l.IsEnemyToFollow));
            PropertiesMapping.Add(nameof(Car.IsInMyTeam), (false, l => l.IsInMyTeam));
            PropertiesMapping.Add(nameof(Car.LapStint), (false, l => l.LapStint));
            PropertiesMapping.Add(nameof(Car.LastPitStopTime), (false, l => l.LastPitStopTime));
            // PitPosition is turned into a string, and a null position stays null instead of
            // throwing.
            PropertiesMapping.Add(nameof(Car.PitPosition), (false, l => l.PitPosition?.ToString()));
            PropertiesMapping.Add(nameof(Car.PitStopTime), (false, l => l.PitStopTime));
            PropertiesMapping.Add(nameof(Car.TeamName), (true, l => l.TeamName));
            PropertiesMapping.Add(nameof(Car.TyreManufacturer), (false, l => l.TyreManufacturer));
            PropertiesMapping.Add(nameof(Car.Watch), (false, l => l.Watch));

            // The null-conditional access means a Car without CarParameters yields null for every
            // key in this group rather than throwing.
            PropertiesMapping.Add("CarParameters.LapStint", (false, l => l.CarParameters?.LapStint));
            // Each "Source" value is exposed as its string form, or null when it or CarParameters
            // is missing.
            PropertiesMapping.Add("CarParameters.LapStintSource", (false, l => l.CarParameters?.LapStintSource?.ToString()));
            PropertiesMapping.Add("CarParameters.EndRaceMode", (false, l => l.CarParameters?.EndRaceMode));
            PropertiesMapping.Add("CarParameters.EndRaceModeSource", (false, l => l.CarParameters?.EndRaceModeSource?.ToString()));
            PropertiesMapping.Add("CarParameters.LapTimeRef", (false, l => l.CarParameters?.LapTimeRef));
            PropertiesMapping.Add("CarParameters.LapTimeRefSource", (false, l => l.CarParameters?.LapTimeRefSource?.ToString()));
            PropertiesMapping.Add("CarParameters.LastPitStopTime", (false, l => l.CarParameters?.LastPitStopTime));
            PropertiesMapping.Add("CarParameters.LastPitStopTimeSource", (false, l => l.CarParameters?.LastPitStopTimeSource?.ToString()));
            PropertiesMapping.Add("CarParameters.PitStopTime", (false, l => l.CarParameters?.PitStopTime));
            PropertiesMapping.Add("CarParameters.PitStopTimeSource", (false, l => l.CarParameters?.PitStopTimeSource?.ToString()));
            PropertiesMapping.Add("CarParameters.StintDuration", (false, l => l.CarParameters?.StintDuration));
            PropertiesMapping.Add("CarParameters.StintDurationSource", (false, l => l.CarParameters?.StintDurationSource?.ToString()));

            // Always registers five driver slots, whatever the size of Drivers; driverIndex 0
            // produces keys such as "Driver1.Id".
            for (var driverIndex = 0; driverIndex < 5; driverIndex++)
            {
                // The flag is set only on the Name key, and only for driverIndex 0, 1 and 2
                // (Driver1 to Driver3).
                var isOwner = driverIndex < 3;
                // Copies the index so each lambda captures its own value; C# shares one for-loop
                // variable across iterations, so capturing driverIndex would make every getter
                // read index 5 after the loop.
                var i = driverIndex;
                // A slot past the end of Drivers, or a null list, returns a default instead of
                // throwing; with two drivers, "Driver3.Id" gives 0L.
                PropertiesMapping.Add($"Driver{driverIndex + 1}.{nameof(Driver.Id)}", (false, l => (l.Drivers is not null && l.Drivers.Count > i) ? l.Drivers[i].Id : 0L));
                PropertiesMapping.Add($"Driver{driverIndex + 1}.{nameof(Driver.Class)}", (false, l => (l.Drivers is not null && l.Drivers.Count > i) ? l.Drivers[i].Class : null));
                PropertiesMapping.Add($"Driver{driverIndex + 1}.{nameof(Driver.IsUsed)}", (false, l => (l.Drivers is not null && l.Drivers.Count > i) ? l.Drivers[i].IsUsed : false));
                PropertiesMapping.Add($"Driver{driverIndex + 1}.{nameof(Driver.Name)}", (isOwner, l => (l.Drivers is not null && l.Drivers.Count > i) ? l.Drivers[i].Name : null));
                PropertiesMapping.Add($"Driver{driverIndex + 1}.{nameof(Driver.ShortName)}", (false, l => (l.Drivers is not null && l.Drivers.Count > i) ? l.Drivers[i].ShortName : null));
                PropertiesMapping.Add($"Driver{driverIndex + 1}.{nameof(Driver.Order)}", (false, l => (l.Drivers is not null && l.Drivers.Count > i) ? l.Drivers[i].Order : 0));
                // For an existing driver with null DriverParameters this yields null, whereas a
                // missing driver yields 0d.
                PropertiesMapping.Add($"Driver{driverIndex + 1}.DrivingTimeMaxTimeInRace", (false, l => (l.Drivers is not null && l.Drivers.Count > i) ? l.Drivers[i].DriverParameters?.DrivingTimeMaxTimeInRace : 0d));
                PropertiesMapping.Add($"Driver{driverIndex + 1}.DrivingTimeMaxTimeInWindow", (false, l => (l.Drivers is not null && l.Drivers.Count > i) ? l.Drivers[i].DriverParameters?.DrivingTimeMaxTimeInWindow : 0d));
                PropertiesMapping.Add($"Driver{driverIndex + 1}.DrivingTimeMinTimeInRace", (false, l => (l.Drivers is not null && l.Drivers.Count > i) ? l.Drivers[i].DriverParameters?.DrivingTimeMinTimeInRace : 0d));
                PropertiesMapping.Add($"Driver{driverIndex + 1}.DrivingTimeWindowSize", (false, l => (l.Drivers is not null && l.Drivers.Count > i) ? l.Drivers[i].DriverParameters?.DrivingTimeWindowSize : 0d));
            }
        }
    }
}
