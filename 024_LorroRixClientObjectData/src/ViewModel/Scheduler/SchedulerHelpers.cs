using LorroRix.Client.StaticData;

namespace LorroRix.Client.ObjectData.ViewModel.Scheduler
{
    public static class SchedulerHelpers
    {
        #region Methods

        /// <summary>
        /// Milliseconds covered by one scale step, for example TS_15M gives 15*60*1000 = 900000.
        /// </summary>
        public static double TimeScaleToMilliseconds(this TimeScale scale)
        {
            switch (scale)
            {
                case TimeScale.TS_01H: return 3600000;
                case TimeScale.TS_30M: return 1800000;
                case TimeScale.TS_15M: return 15*60*1000;
                case TimeScale.TS_10M: return 10*60*1000;
                case TimeScale.TS_05M: return 5*60*1000;
                case TimeScale.TS_02M: return 2*60*1000;
                case TimeScale.TS_01M: return 1*60*1000;
                // Unknown scales return 0, and the width methods skip a 0 scale, so items keep
                // their last width.
                default: return 0;
            }
        }

        #endregion Methods
    }
}
