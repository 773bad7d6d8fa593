using System.Linq;
using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.Endurance
{
    /// <summary>
    /// Race and track settings, taken from the first event, session and track known to the engine
    /// instance.
    /// </summary>
    internal class ParametersGlobal
    {
        #region Public Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ParametersGlobal()
        {
            var eventContext = StrategyEngineEndurance.Instance.MngEvents.GetFirst();
            var sessionContext = StrategyEngineEndurance.Instance.MngSessions.GetFirst();
            var trackContext = StrategyEngineEndurance.Instance.MngTracks.GetFirst();

            // A missing event or session gives -1 as its id.
            EventId = eventContext?.Id ?? -1;
            SessionId = sessionContext?.Id ?? -1;

            // The session and track below are used without a null check, so both must exist.
            RaceType = sessionContext.DurationType;
            // A distance race uses 600000 s as its duration, so the time limit never binds first.
            RaceDuration = sessionContext.DurationType == ISeDurationTypeEnum.Distance ? 600 * 1000 : sessionContext.SessionDuration;
            // A timed race uses 10000 laps, so the lap limit never binds first.
            RaceLapCount = sessionContext.DurationType == ISeDurationTypeEnum.Duration ? 10000 : sessionContext.SessionDistance;

            TrackLenght = trackContext.Length;
            TrackLapTime = trackContext.Laptime;
            DistanceIn = trackContext.DistanceIn;
            DistanceOut = trackContext.DistanceOut;
            RatioIn = trackContext.RatioIN;
            RatioOut = trackContext.RatioOUT;

            PitlaneSpeed = trackContext.PitlaneSpeed;
            PitlaneTime = trackContext.TimePitlane;
            PitLaneInTime = trackContext.TimeInPitlane;
            PitLaneOutTime = trackContext.TimeOutPitlane;

            DriveThroughLostTime = trackContext.DriveThroughLostTime;

            TimeTrackInRefCircuit = trackContext.TimeTrackInRefCircuit;
            TimeTrackOutRefCircuit = trackContext.TimeTrackOutRefCircuit;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Event id
        /// </summary>
        public long EventId { get; private set; }

        /// <summary>
        /// Session id
        /// </summary>
        public long SessionId { get; private set; }

        /// <summary>
        /// Race duration in seconds
        /// </summary>
        public double RaceDuration { get; private set; }

        /// <summary>
        /// Race lap count
        /// </summary>
        public int RaceLapCount { get; private set; }

        /// <summary>
        /// Race type
        /// </summary>
        public ISeDurationTypeEnum RaceType { get; private set; }

        /// <summary>
        /// Number of laps between two markers
        /// The larger the track, the lower the value
        /// </summary>
        public double RatioIn { get; private set; }

        /// <summary>
        /// Number of laps between two markers
        /// The larger the track, the lower the value
        /// </summary>
        public double RatioOut { get; private set; }

        /// <summary>
        /// Machine time added to lap time to account for getting into pitlane at reference speed until reaching speed limit
        /// </summary>
        public double PitLaneInTime { get; private set; }

        /// <summary>
        /// Machine time added to lap time to account for getting out of pitlane at limit speed and resume normal lap at reference speed
        /// </summary>
        public double PitLaneOutTime { get; private set; }

        /// <summary>
        /// Time spent in the pitlane
        /// </summary>
        public double PitlaneTime { get; private set; }

        /// <summary>
        /// Penalty time when carying drive through
        /// </summary>
        public double DriveThroughLostTime { get; private set; }

        /// <summary>
        /// Track length in meters
        /// </summary>
        public double TrackLenght { get; private set; }

        public double DistanceIn { get; private set; }

        public double DistanceOut { get; private set; }

        /// <summary>
        /// the reference track lap time
        /// </summary>
        public double TrackLapTime { get; private set; }

        /// <summary>
        /// in m/s
        /// </summary>
        public double PitlaneSpeed { get; private set; }

        /// <summary>
        /// time to go to pit out line from pit auto box in reference speed, ~6-7s for long,fast tracks
        /// </summary>
        public double TimeTrackInRefCircuit { get; private set; }

        public double TimeTrackOutRefCircuit { get; private set; }

        #endregion Public Properties
    }
}
