/*
 * Converts a TimeScale into the length of its span in milliseconds, which is the divisor used by
 * the InvalidateDisplayWidth methods.
 */
using LorroRix.Client.StaticData;

namespace LorroRix.Client.ObjectData.ViewModel.Scheduler
{
    public static class SchedulerHelpers
    {
        #region Methods

        public static double TimeScaleToMilliseconds(this TimeScale scale)
        {
            switch (scale)
            {
                case TimeScale.Hour: return 3600000;
                case TimeScale.Minutes30: return 1800000;
                case TimeScale.Minutes15: return 15*60*1000;
                case TimeScale.Minutes10: return 10*60*1000;
                case TimeScale.Minutes5: return 5*60*1000;
                case TimeScale.Minutes2: return 2*60*1000;
                case TimeScale.Minutes1: return 1*60*1000;
                // Unlisted values give 0, which the InvalidateDisplayWidth methods treat as
                // invalid and skip, so widths stay unchanged.
                default: return 0;
            }
        }

        #endregion Methods
    }
}
