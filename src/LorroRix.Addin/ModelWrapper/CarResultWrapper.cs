/*
 * Fills the PropertiesMapping inherited from ModelWrapperBase<CarResult>, pairing each column name
 * with a visibility flag and a function that reads one value from a CarResult. Fixed fields come
 * first, followed by names built in loops for numbered sectors, speed traps and sections. Timing
 * values are divided by 1000f, so 83456 becomes 83.456. A missing nested object or list entry
 * gives null, or 0 where the read value is coalesced before dividing.
 */
using System.Linq;
using Atom.Office.AddIn.Utils;
using LorroRix.Client.WebApiProxy;


namespace LorroRix.Addin.ModelWrapper;


public class CarResultWrapper : ModelWrapperBase<CarResult> {
    protected override void BuildPropertiesMapping() {
        // The first sixteen entries carry true as their flag, the same flag the sector loop below
        // names visible. Every later entry is false except the first three sector times.
        this.PropertiesMapping.Add("Rank", (true, l => l.Rank));
        this.PropertiesMapping.Add("CarNumber", (true, l => l.CarNumber));
        this.PropertiesMapping.Add("DriverName", (true, l => l.DriverName));
        this.PropertiesMapping.Add("TeamName", (true, l => l.TeamName));
        this.PropertiesMapping.Add("Category", (true, l => l.Category));
        this.PropertiesMapping.Add("LapNumber", (true, l => l.LapNumber));
        this.PropertiesMapping.Add("LastLaptime", (true, l => l.LastLaptime / 1000f));
        this.PropertiesMapping.Add("LastRaceTime", (true, l => l.LastRaceTime / 1000f));
        this.PropertiesMapping.Add("LastPassingTime", (true, l => l.LastPassingTime));
        // Here the nullable value is coalesced, so a car without a best lap reads 0 rather than
        // null.
        this.PropertiesMapping.Add("BestLaptime", (true, l => (l.BestLaptime ?? 0) / 1000f));
        this.PropertiesMapping.Add("BestOverallLaptime", (true, l => (l.BestOverallLaptime ?? 0) / 1000f));
        this.PropertiesMapping.Add("MovingAverageLaptime", (true, l => (l.MovingAverageLaptime ?? 0) / 1000f));
        this.PropertiesMapping.Add("Diff", (true, l => l.Diff));
        this.PropertiesMapping.Add("Gap", (true, l => l.Gap));
        this.PropertiesMapping.Add("IdealLaptime", (true, l => (l.IdealLaptime ?? 0) / 1000f));
        this.PropertiesMapping.Add("VMax", (true, l => l.VMax));


        // Identifiers, flags and raw lap figures are mapped but start hidden.
        this.PropertiesMapping.Add("CarId", (false, l => l.CarId));
        this.PropertiesMapping.Add("DriverId", (false, l => l.DriverId));
        this.PropertiesMapping.Add("IsCurrentRunningLap", (false, l => l.IsCurrentRunningLap));
        this.PropertiesMapping.Add("IsRetired", (false, l => l.IsRetired));
        this.PropertiesMapping.Add("IsUsed", (false, l => l.IsUsed));
        this.PropertiesMapping.Add("Laptime", (false, l => l.Laptime / 1000f));
        this.PropertiesMapping.Add("PassingTime", (false, l => l.PassingTime));
        this.PropertiesMapping.Add("RaceTime", (false, l => l.RaceTime / 1000f));

        // InOuts may be null. The boolean and percentage reads then return null, while the pit
        // times fall back to 0 through the coalesce before dividing.
        this.PropertiesMapping.Add("IsRunning", (false, l => l.InOuts?.IsRunning));
        this.PropertiesMapping.Add("PitInRacetime", (false, l => (l.InOuts?.PitInRacetime ?? 0) / 1000f));
        this.PropertiesMapping.Add("PitOutRacetime", (false, l => (l.InOuts?.PitOutRacetime ?? 0) / 1000f));
        this.PropertiesMapping.Add("PitTime", (false, l => (l.InOuts?.PitTime ?? 0) / 1000f));
        this.PropertiesMapping.Add("PowerModeAttackDuration", (false, l => l.InOuts?.PowerModeAttackDuration));
        this.PropertiesMapping.Add("PowerModeAttackOn", (false, l => l.InOuts?.PowerModeAttackOn));
        this.PropertiesMapping.Add("PowerModeAttackPercentage", (false, l => l.InOuts?.PowerModeAttackPercentage));
        this.PropertiesMapping.Add("PowerModeFanboostDuration", (false, l => l.InOuts?.PowerModeFanboostDuration));
        this.PropertiesMapping.Add("PowerModeFanboostOn", (false, l => l.InOuts?.PowerModeFanboostOn));
        this.PropertiesMapping.Add("PowerModeFanboostPercentage", (false, l => l.InOuts?.PowerModeFanboostPercentage));

        // TrackStatus is read with the same null-conditional pattern, so a record without track
        // status yields null for every flag and percentage.
        this.PropertiesMapping.Add("IsFCY", (false, l => l.TrackStatus?.IsFCY));
        this.PropertiesMapping.Add("IsGreen", (false, l => l.TrackStatus?.IsGreen));
        this.PropertiesMapping.Add("IsRed", (false, l => l.TrackStatus?.IsRed));
        this.PropertiesMapping.Add("IsSafetyCar", (false, l => l.TrackStatus?.IsSafetyCar));
        this.PropertiesMapping.Add("IsSlowZone", (false, l => l.TrackStatus?.IsSlowZone));
        this.PropertiesMapping.Add("IsYellow", (false, l => l.TrackStatus?.IsYellow));
        this.PropertiesMapping.Add("PercentageFCY", (false, l => l.TrackStatus?.PercentageFCY));
        this.PropertiesMapping.Add("PercentageSafetyCar", (false, l => l.TrackStatus?.PercentageSafetyCar));
        this.PropertiesMapping.Add("PercentageSlowZone", (false, l => l.TrackStatus?.PercentageSlowZone));
        this.PropertiesMapping.Add("PercentageYellow", (false, l => l.TrackStatus?.PercentageYellow));


        // This adds intermediate sectors I1 to I20, three names each. idxCaptured is a fresh
        // variable on each pass, so every lambda keeps its own 1-based number. Capturing the
        // shared loop variable idx would make all of them read 20.
        for (var idx = 0; idx < 20; ++idx) {
            var idxCaptured = idx + 1;
            // True for idx 0 to 2, so only I1.Time, I2.Time and I3.Time start visible.
            var visible = idx < 3;

            // The sector is found by matching TimeType, so I2.PassingTime reads the first entry
            // with TimeType 2. It is null if Sectors is null or has no such entry.
            this.PropertiesMapping.Add($"I{idxCaptured}.{nameof(SectorTime.PassingTime)}", (false, l => l.Sectors?.FirstOrDefault(x => x.TimeType == idxCaptured)?.PassingTime));
            this.PropertiesMapping.Add($"I{idxCaptured}.{nameof(SectorTime.Time)}", (visible, l => (l.Sectors?.FirstOrDefault(x => x.TimeType == idxCaptured)?.Time ?? 0) / 1000f));
            this.PropertiesMapping.Add($"I{idxCaptured}.{nameof(SectorTime.RaceTime)}", (false, l => (l.Sectors?.FirstOrDefault(x => x.TimeType == idxCaptured)?.RaceTime ?? 0) / 1000f));
        }

        for (var idx = 0; idx < 10; ++idx) {
            var idxCaptured = idx + 1;

            // These read by position rather than by TimeType. "Best car I1.Time" reads element 0
            // of BestCarSectorArray, and a null array gives 0.
            this.PropertiesMapping.Add($"Best car I{idxCaptured}.{nameof(SectorTime.Time)}", (false, l => (l.BestCarSectorArray?[idxCaptured - 1] ?? 0) / 1000f));
        }
        for (var idx = 0; idx < 10; ++idx) {
            var idxCaptured = idx + 1;

            // Same positional read as above, taken from BestOverallSectorArray.
            this.PropertiesMapping.Add($"Best overall I{idxCaptured}.{nameof(SectorTime.Time)}", (false, l => (l.BestOverallSectorArray?[idxCaptured - 1] ?? 0) / 1000f));
        }

        for (var idx = 0; idx < 20; ++idx) {
            var idxCaptured = idx + 1;

            // Speed traps are matched on SpeedType. The name uses idx + 1, which is the same
            // number idxCaptured holds.
            this.PropertiesMapping.Add($"S{idx + 1}.{nameof(Speed.PassingTime)}", (false, l => l.Speeds?.FirstOrDefault(x => x.SpeedType == idxCaptured)?.PassingTime));
            this.PropertiesMapping.Add($"S{idx + 1}.{nameof(Speed.SpeedValue)}", (false, l => l.Speeds?.FirstOrDefault(x => x.SpeedType == idxCaptured)?.SpeedValue));
            // Only the race time is scaled by 1000f. PassingTime and SpeedValue on the lines above
            // are passed through unchanged.
            this.PropertiesMapping.Add($"S{idx + 1}.{nameof(Speed.RaceTime)}", (false, l => (l.Speeds?.FirstOrDefault(x => x.SpeedType == idxCaptured)?.RaceTime ?? 0) / 1000f));
        }
        for (var idx = 0; idx < 10; ++idx) {
            var idxCaptured = idx + 1;

            // Best speeds are returned as stored, with no division, and give null rather than 0
            // when the array is null.
            this.PropertiesMapping.Add($"Best car S{idxCaptured}.{nameof(Speed.SpeedValue)}", (false, l => l.BestCarSpeedArray?[idxCaptured - 1]));
        }
        for (var idx = 0; idx < 10; ++idx) {
            var idxCaptured = idx + 1;

            this.PropertiesMapping.Add($"Best overall S{idxCaptured}.{nameof(Speed.SpeedValue)}", (false, l => l.BestOverallSpeedArray?[idxCaptured - 1]));
        }

        for (var idx = 0; idx < 10; ++idx) {
            var idxCaptured = idx + 1;

            // Sections reuse the SectorTime member names and match on TimeType like the sectors,
            // but only ten are mapped and none start visible.
            this.PropertiesMapping.Add($"SECT{idx + 1}.{nameof(SectorTime.PassingTime)}", (false, l => l.SectionTimes?.FirstOrDefault(x => x.TimeType == idxCaptured)?.PassingTime));
            this.PropertiesMapping.Add($"SECT{idx + 1}.{nameof(SectorTime.Time)}", (false, l => (l.SectionTimes?.FirstOrDefault(x => x.TimeType == idxCaptured)?.Time ?? 0) / 1000f));
            this.PropertiesMapping.Add($"SECT{idx + 1}.{nameof(SectorTime.RaceTime)}", (false, l => (l.SectionTimes?.FirstOrDefault(x => x.TimeType == idxCaptured)?.RaceTime ?? 0) / 1000f));
        }
        for (var idx = 0; idx < 10; ++idx) {
            var idxCaptured = idx + 1;

            // Reads by position, so "Best car SECT3.Time" is element 2 of BestCarSectionTimeArray.
            this.PropertiesMapping.Add($"Best car SECT{idxCaptured}.{nameof(SectorTime.Time)}", (false, l => (l.BestCarSectionTimeArray?[idxCaptured - 1] ?? 0) / 1000f));
        }
        for (var idx = 0; idx < 10; ++idx) {
            var idxCaptured = idx + 1;

            // Reads by position from BestOverallSectionTimeArray, giving 0 when the array is null.
            this.PropertiesMapping.Add($"Best overall SECT{idxCaptured}.{nameof(SectorTime.Time)}", (false, l => (l.BestOverallSectionTimeArray?[idxCaptured - 1] ?? 0) / 1000f));
        }
    }
}
