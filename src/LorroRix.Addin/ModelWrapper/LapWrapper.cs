/*
 * Builds a name-to-accessor table for a Lap, which the base class holds in PropertiesMapping. Each
 * entry pairs a flag with a function that reads one value from a Lap. A few fixed fields are
 * registered first, then numbered families that look up sector, speed and section records by type
 * number. Most time-like values are divided by 1000.0, and a missing nested record yields 0.0 for
 * those and null for the rest.
 */
using System.Linq;
using Atom.Office.AddIn.Utils;
using LorroRix.Client.WebApiProxy;

namespace LorroRix.Addin.ModelWrapper
{
    public class LapWrapper : ModelWrapperBase<Lap>
    {
        /// <summary>
        /// Registers entries in a fixed order: scalar fields, nested in/out and track-status
        /// fields, 60 sector entries, 60 speed entries, three SMax entries, then 30 section
        /// entries.
        /// </summary>
        protected override void BuildPropertiesMapping()
        {
            // The first tuple item is the flag the sector loop calls isVisible; among the fixed
            // fields it is true only for car number, driver name, lap number, lap time, pitstop
            // count and race time.
            PropertiesMapping.Add(nameof(Lap.CarId), (false, (l) => l.CarId));
            PropertiesMapping.Add(nameof(Lap.CarNumber), (true, (l) => l.CarNumber));
            PropertiesMapping.Add(nameof(Lap.DriverId), (false, (l) => l.DriverId));
            PropertiesMapping.Add(nameof(Lap.DriverName), (true, (l) => l.DriverName));
            PropertiesMapping.Add(nameof(Lap.IsCurrentRunningLap), (false, (l) => l.IsCurrentRunningLap));
            PropertiesMapping.Add(nameof(Lap.IsRetired), (false, (l) => l.IsRetired));
            PropertiesMapping.Add(nameof(Lap.IsRetiredLapNumber), (false, (l) => l.IsRetiredLapNumber));
            PropertiesMapping.Add(nameof(Lap.IsUsed), (false, (l) => l.IsUsed));
            PropertiesMapping.Add(nameof(Lap.LapId), (false, (l) => l.LapId));
            PropertiesMapping.Add(nameof(Lap.LapNumber), (true, (l) => l.LapNumber));
            // Dividing by 1000.0 rather than 1000 forces floating-point division, so 83456 becomes
            // 83.456 instead of being truncated to 83.
            PropertiesMapping.Add(nameof(Lap.Laptime), (true, (l) => l.Laptime / 1000.0));
            PropertiesMapping.Add(nameof(Lap.NbPitstop), (true, (l) => l.NbPitstop));
            PropertiesMapping.Add(nameof(Lap.PassingTime), (false, (l) => l.PassingTime));
            PropertiesMapping.Add(nameof(Lap.RaceTime), (true, (l) => l.RaceTime / 1000.0));
            PropertiesMapping.Add(nameof(Lap.TyreLapCount), (false, (l) => l.TyreLapCount));
            // nameof on LapInOuts and LapTrackStatus members gives only the bare member name, so
            // these keys share one flat namespace with Lap's own field names.
            PropertiesMapping.Add(nameof(LapInOuts.IsRunning), (false, (l) => l.InOuts?.IsRunning));
            // When InOuts is null the ?? 0 makes this 0.0 rather than null, unlike the unscaled
            // in/out entries below, which return null.
            PropertiesMapping.Add(nameof(LapInOuts.PitInRacetime), (false, (l) => (l.InOuts?.PitInRacetime ?? 0) / 1000.0));
            PropertiesMapping.Add(nameof(LapInOuts.PitOutRacetime), (false, (l) => (l.InOuts?.PitOutRacetime ?? 0) / 1000.0));
            PropertiesMapping.Add(nameof(LapInOuts.PitTime), (false, (l) => (l.InOuts?.PitTime ?? 0) / 1000.0));
            PropertiesMapping.Add(nameof(LapInOuts.PowerModeAttackDuration), (false, (l) => l.InOuts?.PowerModeAttackDuration));
            PropertiesMapping.Add(nameof(LapInOuts.PowerModeAttackOn), (false, (l) => l.InOuts?.PowerModeAttackOn));
            PropertiesMapping.Add(nameof(LapInOuts.PowerModeAttackPercentage), (false, (l) => l.InOuts?.PowerModeAttackPercentage));
            PropertiesMapping.Add(nameof(LapInOuts.PowerModeFanboostDuration), (false, (l) => l.InOuts?.PowerModeFanboostDuration));
            PropertiesMapping.Add(nameof(LapInOuts.PowerModeFanboostOn), (false, (l) => l.InOuts?.PowerModeFanboostOn));
            PropertiesMapping.Add(nameof(LapInOuts.PowerModeFanboostPercentage), (false, (l) => l.InOuts?.PowerModeFanboostPercentage));
            PropertiesMapping.Add(nameof(LapTrackStatus.IsFCY), (false, (l) => l.TrackStatus?.IsFCY));
            PropertiesMapping.Add(nameof(LapTrackStatus.IsGreen), (false, (l) => l.TrackStatus?.IsGreen));
            PropertiesMapping.Add(nameof(LapTrackStatus.IsRed), (false, (l) => l.TrackStatus?.IsRed));
            PropertiesMapping.Add(nameof(LapTrackStatus.IsSafetyCar), (false, (l) => l.TrackStatus?.IsSafetyCar));
            PropertiesMapping.Add(nameof(LapTrackStatus.IsSlowZone), (false, (l) => l.TrackStatus?.IsSlowZone));
            PropertiesMapping.Add(nameof(LapTrackStatus.IsYellow), (false, (l) => l.TrackStatus?.IsYellow));
            PropertiesMapping.Add(nameof(LapTrackStatus.PercentageFCY), (false, (l) => l.TrackStatus?.PercentageFCY));
            PropertiesMapping.Add(nameof(LapTrackStatus.PercentageSafetyCar), (false, (l) => l.TrackStatus?.PercentageSafetyCar));
            PropertiesMapping.Add(nameof(LapTrackStatus.PercentageSlowZone), (false, (l) => l.TrackStatus?.PercentageSlowZone));
            PropertiesMapping.Add(nameof(LapTrackStatus.PercentageYellow), (false, (l) => l.TrackStatus?.PercentageYellow));

            // sectorNumber is declared inside the loop body so each lambda captures its own copy;
            // capturing i would leave every lambda seeing 20 after the loop ends.
            for (int i = 0; i < 20; i++) // Lap Sectors
            {
                int sectorNumber = i + 1;
                // Only I1 to I3 sector times get a true flag; all other numbered entries get
                // false.
                bool isVisible = i < 3;

                // FirstOrDefault picks the first sector whose TimeType matches, so with duplicates
                // the later ones are ignored, and with none or a null list the result is null.
                PropertiesMapping.Add($"I{sectorNumber}.{nameof(SectorTime.PassingTime)}", (false, (l) => l.Sectors?.FirstOrDefault((x) => x.TimeType == sectorNumber)?.PassingTime));
                // A missing sector gives 0.0 here, so a missing I5 and a zero-length I5 read the
                // same.
                PropertiesMapping.Add($"I{sectorNumber}.{nameof(SectorTime.Time)}", (isVisible, (l) => (l.Sectors?.FirstOrDefault((x) => x.TimeType == sectorNumber)?.Time ?? 0) / 1000.0));
                PropertiesMapping.Add($"I{sectorNumber}.{nameof(SectorTime.RaceTime)}", (false, (l) => (l.Sectors?.FirstOrDefault((x) => x.TimeType == sectorNumber)?.RaceTime ?? 0) / 1000.0));
            }

            for (int i = 0; i < 20; i++) // Lap Speeds
            {
                int speedNumber = i + 1;
                // The key text uses i + 1 directly because interpolation is evaluated now, while
                // the lambda needs the per-iteration speedNumber copy.
                PropertiesMapping.Add($"S{i + 1}.{nameof(Speed.PassingTime)}", (false, (l) => l.Speeds?.FirstOrDefault((x) => x.SpeedType == speedNumber)?.PassingTime));
                PropertiesMapping.Add($"S{i + 1}.{nameof(Speed.SpeedValue)}", (false, (l) => l.Speeds?.FirstOrDefault((x) => x.SpeedType == speedNumber)?.SpeedValue));
                PropertiesMapping.Add($"S{i + 1}.{nameof(Speed.RaceTime)}", (false, (l) => (l.Speeds?.FirstOrDefault((x) => x.SpeedType == speedNumber)?.RaceTime ?? 0) / 1000.0));
            }

            // Speed line (with speedtype = 50) helper
            PropertiesMapping.Add($"SMax.{nameof(Speed.PassingTime)}", (false, (l) => (l.Speeds?.FirstOrDefault((x) => x.SpeedType == 50)?.PassingTime)));
            // SpeedValue is returned as stored, without the 1000.0 scaling applied to race times.
            PropertiesMapping.Add($"SMax.{nameof(Speed.SpeedValue)}", (false, (l) => (l.Speeds?.FirstOrDefault((x) => x.SpeedType == 50)?.SpeedValue)));
            PropertiesMapping.Add($"SMax.{nameof(Speed.RaceTime)}", (false, (l) => (l.Speeds?.FirstOrDefault((x) => x.SpeedType == 50)?.RaceTime ?? 0) / 1000.0));

            // Sections reuse the TimeType matching of the sector loop but with a SECT prefix and
            // only ten numbers, SECT1 to SECT10.
            for (int i = 0; i < 10; i++) // Lap Sections
            {
                int sectorNumber = i + 1;
                // PassingTime stays unscaled and null when absent, while the Time and RaceTime
                // entries below fall back to 0.0.
                PropertiesMapping.Add($"SECT{sectorNumber}.{nameof(SectorTime.PassingTime)}", (false, (l) => (l.Sections?.FirstOrDefault((x) => x.TimeType == sectorNumber)?.PassingTime)));
                PropertiesMapping.Add($"SECT{sectorNumber}.{nameof(SectorTime.Time)}", (false, (l) => (l.Sections?.FirstOrDefault((x) => x.TimeType == sectorNumber)?.Time ?? 0) / 1000.0));
                PropertiesMapping.Add($"SECT{sectorNumber}.{nameof(SectorTime.RaceTime)}", (false, (l) => (l.Sections?.FirstOrDefault((x) => x.TimeType == sectorNumber)?.RaceTime ?? 0) / 1000.0));
            }
        }
    }
}
