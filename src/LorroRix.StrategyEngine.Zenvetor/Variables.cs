/*
 * Holds the mutable state that the strategy code reads and writes during a race, split into
 * per-car, per-category and race-wide holders. Values are plain settable properties that start at
 * their defaults, apart from a few derived flags and the pre-created lists. The category holder
 * receives the track evolution series, and the global holder's current race time bounds how far
 * that series is sampled.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Runtime.CompilerServices;
using LorroRix.StrategyEngine.Core;
using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.Zenvetor
{
    /// <summary>
    /// Per-car state; it keeps its owning car context so the private accessors below can read that
    /// context's car and parameters.
    /// </summary>
    internal class VariablesCar
    {
        private readonly ContextCar _parent;
        public VariablesCar(ContextCar carCtx, ContextGlobal globalCtx)
        {
            _parent = carCtx;
        }

        public int RetiredLapNumber { get; set; }

        /// <summary>
        /// Zero or negative lap numbers both read as not retired, so 0 marks a running car.
        /// </summary>
        public bool IsRetired { get { return this.RetiredLapNumber > 0; } }
        public int PitstopDoneCount { get; set; }

        public double LapTime { get; set; }
        public double LapTimeAuto { get; set; }

        public int FullStintLapCount { get; set; }
        public double FullStintDuration { get; set; }

        public int FuelStintLapCountAuto { get; set; }
        public double FuelStintDurationAuto { get; set; }
        public double FuelStintDurationRef { get; set; }
        public double FuelStintDurationManual { get; set; }

        public double FuelPitStop { get; set; }
        public double FuelPitStopAuto { get; set; }

        public int TyresStintsCount { get; set; }
        public int TyresStintsCountAuto { get; set; }

        public int TyresStintLapCountAuto { get; set; }
        public int TyresStintLapCountRef { get; set; }
        public int TyresStintLapCountManual { get; set; }

        public double TyresChangeTimeAuto { get; set; }
        public double TyresPitStop { get; set; }
        public double TyresPitStopAuto { get; set; }
        public double TyresPitStopRef { get; set; }
        public double TyresPitStopManual { get; set; }

        public int LastStintLapCount { get; set; }
        public double LastStintDuration { get; set; }
        public double LastStintLeftTime { get; set; }
        public double LastPitStop { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null until assigned, unlike the lists further down.
        /// </summary>
        public List<double> AvgNormLapTime { get; set; }
        public double MovingAvg { get; set; }
        public double TotalAvg { get; set; }

        public double RefuelTime { get; set; }
        public double TrackInTime { get; set; }
        public double TrackOutTime { get; set; }

        public int LastTyresPitStopStint { get; set; }
        public double LastInRacetime { get; set; }
        public double LastOutRacetime { get; set; }
        public double LastLapRacetime { get; set; }
        public long LastLapPassingtimeMs { get; set; }
        public int LastLapNumber { get; set; }
        public int LastInLapNumber { get; set; }
        public int LastOutLapNumber { get; set; }

        public int CurrentStintLapDoneCount { get; set; }
        public double CurrentStintTimeElapsed { get; set; }

        public double FuelInLaptime { get; set; }
        public double FuelOutLaptime { get; set; }
        public double TyresInLaptime { get; set; }
        public double TyresOutLaptime { get; set; }
        public double LastOutLaptime { get; set; }
        public double LastInLaptime { get; set; }
        public double RemainingTime { get; set; }
        public int RemainingLaps { get; set; }

        public int CurrentStintTotalLapCount { get; set; }
        public double CurrentStintLostedTime { get; set; }
        public double CurrentStintEndRacetime { get; set; }
        public int CurrentStintRemainingLaps { get; set; }
        public double CurrentStintDuration { get; set; }
        public double CurrentStintRemainingTime { get; set; }
        public int CurrentStintEndLapNumber { get; set; }

        public double MinFinalInRacetime { get; set; }
        public double MinFinalOutRacetime { get; set; }

        public int RemainingFullStintCount { get; set; }
        public int RemainingTyresStintCount { get; set; }

        public double SlackTime { get; set; }

        public int EndLapCount { get; set; }
        public double EndRacetime { get; set; }
        public int LastDriverSwapStintNb { get; set; }

        /// <summary>
        /// Created empty with each instance.
        /// </summary>
        public List<long> DriversSequence = new List<long>();
        public List<int> StintsSequence = new List<int>();

        /// <summary>
        /// Starts empty; each int key maps to its own list of doubles.
        /// </summary>
        public Dictionary<int, List<double>> TyresDegradationPerStint = new();

        /// <summary>
        /// Comparisons are strict, so the default zeros read as not started; with
        /// MinFinalOutRacetime 20000, an exit at 20100 makes this true.
        /// </summary>
        public bool IsLastStintStarted { get { return this.LastOutRacetime > this.MinFinalOutRacetime || this.LastInRacetime > this.MinFinalInRacetime; } }
        /// <summary>
        /// True only while the latest pit exit is later than the latest pit entry, so it is false
        /// at start when both are 0.
        /// </summary>
        public bool IsCurrentStintStarted { get { return this.LastOutRacetime > this.LastInRacetime; } }

        /// <summary>
        /// Read through the parent on each access, so it follows whatever car the parent holds at
        /// that moment.
        /// </summary>
        private ISeCar CarObj { get { return this._parent.CarObj; } }

        private ParametersCar Param { get { return this._parent.Param; } }
    }

    internal class VariablesCategory
    {
        public VariablesCategory()
        {
            // Created once here; the setter is private, so callers add to the list but cannot
            // replace it.
            TrackEvolution = new List<Tuple<double, double>>();
        }

        /// <summary>
        /// Each tuple holds a window-midpoint race time and the mean lap time for that window,
        /// appended in increasing time order within one analysis pass.
        /// </summary>
        public List<Tuple<double, double>> TrackEvolution { get; private set; }        
      

    }

    internal class VariablesGlobal
    {
        #region Public Properties

        public int WinnerEndLapCount { get; set; }
        public double WinnerEndRacetime { get; set; }
        public string WinnerCarNumber { get; set; }

        /// <summary>
        /// Track analysis scans its windows up to this value plus 5000.
        /// </summary>
        public double CurrentRacetime { get; set; }
        #endregion
    }
}
