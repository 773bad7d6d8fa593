/*
 * Wrappers that ContextCar keeps per lap number and per driver id. Each one points at the
 * provider's lap or driver object and carries extra strategy data. ContextCar creates entries
 * before any base object is set, so a LapEx reports IsExist false until SetBaseLap gives it a
 * non-null lap.
 */
using LorroRix.StrategyEngine.ISe.Model;


namespace LorroRix.StrategyEngine.Zenvetor
{
    internal class LapEx
    {
        public LapEx(int lapNumber, ContextCar parent)
        {
            LapNumber = lapNumber;
        }

        public int LapNumber { get; private set; }
        public ISeLap LapBase { get; private set; }
        /// <summary>
        /// One-way flag: SetAsExtrapolated sets it and nothing here clears it.
        /// </summary>
        public bool IsExtrapolated { get; private set; }

        public bool IsExist
        {
            get {
                return LapBase != null;
            }
        }

        public void SetBaseLap(ISeLap l)
        {
            LapBase = l;
        }

        public void SetAsExtrapolated()
        {
            IsExtrapolated = true;
        }

    }

    internal class DriverEx
    {
        public DriverEx(long driverId, ContextCar parent)
        {
            this.driverId = driverId;
        }

        public long driverId { get; private set; }
        public ISeDriver DriverBase { get; private set; }

        public double Pace { get; set; }
        public double PaceAuto { get; set; }
        public double PaceAutoUp { get; set; }
        /// <summary>
        /// PaceManual, PaceChoice and the two stint manual and choice fields are filled from custom
        /// values by ContextCar.DriversParameters.
        /// </summary>
        public double PaceManual { get; set; }
        public string PaceChoice { get; set; }
        public int NbConsecutiveStint { get; set; }
        public int NbConsecutiveStintAuto { get; set; }
        public int NbConsecutiveStintManual { get; set; }
        public string NbConsecutiveStintChoice { get; set; }

        public double NormLapTimeAvg { get; set; }
        public int NormedLapCount { get; set; }

        public double ActualDrivingTime { get; set; }
        public double TotalDrivingTime { get; set; }
        public int TotalLapCount { get; set; }
        public int TotalStintCount { get; set; }


        public void SetBaseDriver(ISeDriver driver)
        {
            DriverBase = driver;
        }
    }

}
