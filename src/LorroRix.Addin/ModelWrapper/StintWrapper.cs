/*
 * Builds the property table that ModelWrapperBase uses for stints. Each named entry pairs a
 * boolean flag with a getter that reads that property from a Stint.
 */
using LorroRix.Client.WebApiProxy;
using Atom.Office.AddIn.Utils;

namespace LorroRix.Addin.ModelWrapper
{
    public class StintWrapper : ModelWrapperBase< Stint>
    {
        protected override void BuildPropertiesMapping()
        {
            // Of the 20 entries, 13 carry true. The ids, the driver short name, the start passing
            // time and the two stint flags carry false.
            PropertiesMapping.Add("StintNumber", (true, (l) => l.StintNumber));
            // Entries other than the scaled times pass the raw value through, so a null value
            // stays null.
            PropertiesMapping.Add("CarId", (false, (l) => l.CarId));
            PropertiesMapping.Add("CarNumber", (true, (l) => l.CarNumber));
            PropertiesMapping.Add("DriverId", (false, (l) => l.DriverId));
            PropertiesMapping.Add("DriverName", (true, (l) => l.DriverName));
            PropertiesMapping.Add("DriverShortName", (false, (l) => l.DriverShortName));
            PropertiesMapping.Add("DriverStintCount", (true, (l) => l.DriverStintCount));
            // StintStartPassingtime is returned unscaled, unlike StintStartTime below.
            PropertiesMapping.Add("StintStartPassingtime", (false, (l) => l.StintStartPassingtime));
            // Time values are divided by 1000.0, so a stored 83456 reads as 83.456. A missing
            // value reads as 0 rather than blank.
            PropertiesMapping.Add("StintStartTime", (true, (l) => (l.StintStartTime ?? 0) / 1000.0));
            PropertiesMapping.Add("StintDuration", (true, (l) => (l.StintDuration ?? 0) / 1000.0));
            PropertiesMapping.Add("LapCount", (true, (l) => l.LapCount));
            PropertiesMapping.Add("ValidLapCount", (true, (l) => l.ValidLapCount));
            PropertiesMapping.Add("AverageLaptime", (true, (l) => (l.AverageLaptime ?? 0) / 1000.0));
            PropertiesMapping.Add("MedianLaptime", (true, (l) => (l.MedianLaptime ?? 0) / 1000.0));
            PropertiesMapping.Add("DeviationLaptime", (true, (l) => (l.DeviationLaptime ?? 0) / 1000.0));
            PropertiesMapping.Add("MinLaptime", (true, (l) => (l.MinLaptime ?? 0) / 1000.0));
            PropertiesMapping.Add("MaxLaptime", (true, (l) => (l.MaxLaptime ?? 0) / 1000.0));
            PropertiesMapping.Add("IsCurrentStint", (false, (l) => l.IsCurrentStint));
            PropertiesMapping.Add("IsExtrapolatedStint", (false, (l) => l.IsExtrapolatedStint));
            PropertiesMapping.Add("SessionId", (false, (l) => l.SessionId));
        }
    }
}
