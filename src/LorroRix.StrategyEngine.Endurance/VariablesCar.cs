/*
 * Keeps the mutable per-car figures of an endurance strategy: retirement, pit-stop counts, lap and
 * stint timings, remaining race, final-stint values, slack and end-of-race targets. Nothing here
 * computes them; other code writes the properties, and the three boolean properties recompute from
 * the stored numbers on every read.
 */
using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.Endurance
{
    class VariablesCar
    {
        public VariablesCar(ContextCar carCtx, ContextGlobal globalCtx)
        {
            _parent = carCtx;
        }

        /// <summary>
        /// CarObj and Param read through this reference on each access, so they reflect whatever
        /// the car context holds at that moment.
        /// </summary>
        private readonly ContextCar _parent;
        private LorroRix.StrategyEngine.ISe.Model.ISeCar CarObj => _parent.CarObj;
        private ParametersCar Param => _parent.Param;

        public int RetiredLapNumber { get; set; }
        /// <summary>
        /// Zero, the default, means still running, so a retirement must be recorded with a positive
        /// lap number.
        /// </summary>
        public bool IsRetired => RetiredLapNumber > 0;
        public int PitstopDoneCount { get; set; } = 0;
        public double LapTime { get; set; } = 0;
        public double TrackInTime { get; set; } = 0;
        public double TrackOutTime { get; set; } = 0;
        public int FullStintLapCount { get; set; } = 0;
        public double FullStintTime { get; set; } = 0;
        public double LastInRacetime { get; set; } = 0;
        public double LastOutRacetime { get; set; } = 0;
        public double LastLapRacetime { get; set; } = 0;
        public long LastLapPassingtimeMs { get; set; } = 0;
        public int LastLapNumber { get; set; } = 0;    
        public int LastInLapNumber { get; set; } = 0;    
        public int LastOutLapNumber { get; set; } = 0;    
        public int CurrentStintLapDoneCount { get; set; } = 0;
        public double CurrentStintTimeElapsed { get; set; } = 0;
        public double InLaptime { get; set; } = 0;    
        public double OutLaptime { get; set; } = 0;    
        public double LastOutLaptime { get; set; } = 0;    
        public double LastInLaptime { get; set; } = 0;      
        public double RemainingTime { get; set; } = 0;         
        public int RemainingLaps { get; set; } = 0;          
        public int CurrentStintTotalLapCount { get; set; } = 0;
        public double CurrentStintLostedTime { get; set; } = 0;
         public double CurrentStintEndRacetime {
            get;
            set;
        } = 0;
         public int CurrentStintRemainingLaps {
            get;
            set;
        } = 0;
        public double CurrentStintDuration { get; set; } = 0;
        public int CurrentStintEndLapNumber { get; set; } = 0;
        public double MinFinalInRacetime { get; set; } = 0;
        public double MinFinalOutRacetime { get; set; } = 0;
        public int RemainingFullStintCount { get; set; } = 0;
        public double FinalStintLeftTime { get; set; } = 0;
        public int FinalStintLapCount { get; set; } = 0;
        public double FinalStintTime { get; set; } = 0;      

        public double SlackTime { get; set; } = 0;

        public int EndLapCount { get; set; } = 0;
        public double EndRacetime { get; set; } = 0;

        /// <summary>
        /// False at start while both are zero; true once an out time later than MinFinalOutRacetime
        /// is stored, e.g. out at 20000 against a minimum of 19800.
        /// </summary>
        public bool IsFinalStintStarted => LastOutRacetime > MinFinalOutRacetime;
        /// <summary>
        /// Out at 3660 after in at 3600 gives true; storing the next in at 7200 makes it false.
        /// Equal times, as at start, give false.
        /// </summary>
        public bool IsCurrentStintStarted => LastOutRacetime > LastInRacetime;  
    }
}
