using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.Endurance
{
    /// <summary>
    /// Per-car settings, read once from the car's parameters when the context is built. They never
    /// change afterwards.
    /// </summary>
    internal class ParametersCar
    {
        #region Private Properties

        /// <summary>
        /// Car object of the context
        /// </summary>
        private ISeCar CarObj => this._parent.CarObj;

        #endregion Private Properties

        #region Public Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ParametersCar(ContextCar carCtx, ContextGlobal globalCtx)
        {
            // Must be set first, because CarObj reads through _parent.
            this._parent = carCtx;

            // Throws when LapTimeRef has no value.
            LapTimeRef = CarObj.CarParameters.LapTimeRef.Value;
            StintLapCount = CarObj.CarParameters.LapStint;
            StintDuration = CarObj.CarParameters.StintDuration;
            EndRaceMode = CarObj.CarParameters.EndRaceMode;
            PitstopTime = CarObj.CarParameters.PitStopTime;
            LastPitstopTime = CarObj.CarParameters.LastPitStopTime;
            PitPosition = CarObj.PitPosition;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Stint lap count for a car
        /// </summary>
        public int StintLapCount { get; private set; }

        /// <summary>
        /// Stint duration for a car in seconds
        /// </summary>
        public double StintDuration { get; private set; }

        /// <summary>
        /// LapTimeRef for a car in seconds
        /// </summary>
        public double LapTimeRef { get; private set; }

        /// <summary>
        /// Car position in the pitlane
        /// </summary>
        public ISePitPositionEnum PitPosition { get; private set; }

        /// <summary>
        /// Car end race mode
        /// </summary>
        public bool EndRaceMode { get; private set; }

        /// <summary>
        /// Last pitstop time for a car in seconds
        /// </summary>
        public double LastPitstopTime { get; private set; }

        /// <summary>
        /// Pitstop time for a car in seconds
        /// </summary>
        public double PitstopTime { get; private set; }

        #endregion Public Properties

        #region Private Fields

        /// <summary>
        /// Parent context
        /// </summary>
        private readonly ContextCar _parent;

        #endregion Private Fields
    }
}
