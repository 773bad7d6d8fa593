/*
 * Describes the track over one race-time interval. It records which states apply (green, yellow,
 * full-course yellow, slow zone, safety car, red) and stores a percentage for yellow, full-course
 * yellow, slow zone and safety car. It also holds optional track condition and brightness values.
 * Nothing keeps the flags exclusive except SetGreen.
 */
namespace LorroRix.Client.ObjectData.Entities
{
    public class TrackStatus
    {
        /// <summary>
        /// Race time when track status start
        /// It's Fcytime.SecondsTime from chronometer
        /// </summary>
        public double StartPassingTime { get; set; }

        /// <summary>
        /// Race time when track status end
        /// It's Fcytime.SecondsTime from chronometer
        /// </summary>
        public double EndPassingTime { get; set; }

        public bool IsGreen { get; set; }

        public bool IsYellow { get; set; }

        public double PercentageYellow { get; set; }

        public bool IsFCY { get; set; }

        public double PercentageFCY { get; set; }

        public bool IsSlowZone { get; set; }

        public double PercentageSlowZone { get; set; }

        public bool IsSafetyCar { get; set; }

        public double PercentageSafetyCar { get; set; }

        public bool IsRed { get; set; }

        public double? TrackCondition { get; set; }

        public double? Brightness { get; set; }

        /// <summary>
        /// Sets green and clears every other flag and all four percentages. The start and end
        /// times, track condition and brightness are left untouched.
        /// </summary>
        public void SetGreen()
        {
            IsGreen = true;
            IsFCY = false;
            IsRed = false;
            IsSafetyCar = false;
            IsSlowZone = false;
            IsYellow = false;
            PercentageYellow = 0.0;
            PercentageFCY = 0.0;
            PercentageSafetyCar = 0.0;
            PercentageSlowZone = 0.0;
        }
    }
}
