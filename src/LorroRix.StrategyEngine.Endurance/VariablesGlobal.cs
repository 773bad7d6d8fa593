/*
 * Holds race-wide values: the winner's end lap and race time, the winner's car number (null until
 * set) and the current race time.
 */
using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.Endurance
{
    class VariablesGlobal
    {
        public int WinnerEndLapCount { get; set; } = 0;
        public double WinnerEndRacetime { get; set; } = 0;
        public string WinnerCarNumber { get; set; } = null;
        public double CurrentRacetime { get; set; } = 0;
    }
}
