/*
 * Plain data carrier for one car's lap in one session. It holds the car status, the pit-in and
 * pit-out race times, the pit-stop and special-lap counts, and the attack and fanboost power-mode
 * state with a duration and a percentage for the lap. It also holds timings between intermediates
 * or loops and the pit in and out points. The class is sealed and has no behaviour, and its timing
 * fields are nullable, so each can be left without a value.
 */
using LorroRix.StaticData;

namespace LorroRix.Client.ObjectData.Entities
{
    public sealed class InOutInfo
    {
        public long CarId { get; set; }

        public long SessionId { get; set; }

        public int LapNumber { get; set; }

        public CarStatus CarStatus { get; set; }

        public double? PitInRacetime { get; set; }

        public double? PitOutRacetime { get; set; }

        public int NbPitStop { get; set; }

        public bool IsSpecialLap { get; set; }

        public int NbSpecialLap { get; set; }
        
        public bool PowerModeAttackOn { get; set; }

        public double? PowerModeAttackDurationOnLap { get; set; }

        public double? PowerModeAttackPercentageOnLap { get; set; }

        public bool PowerModeFanboostOn { get; set; }

        public double? PowerModeFanboostDurationOnLap { get; set; }

        public double? PowerModeFanboostPercentageOnLap { get; set; }

        public double? PitTime { get; set; }

        public int LastPitStopLapNumber { get; set; }

        public double? LastInterToInTime { get; set; }

        public double? LastLoopToInTime { get; set; }

        public double? OutToFirstInterTime { get; set; }

        public double? OutToFirstLoopTime { get; set; }

    }
}
