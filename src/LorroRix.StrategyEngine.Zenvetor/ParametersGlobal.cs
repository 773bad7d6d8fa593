using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.Zenvetor;

/// <summary>
/// Event, session and track values plus global tuning values, all taken from the first event,
/// session and track.
/// </summary>
internal class ParametersGlobal
{
    public const int defaultLapsForTimeWindow = 10;
    public const double defaultPercentOfLapTimeRef = 0.05;



    public ParametersGlobal()
    {
        var ev = StrategyEngineZenvetor.Instance.MngEvents.GetFirst();
        var se = StrategyEngineZenvetor.Instance.MngSessions.GetFirst();
        var tr = StrategyEngineZenvetor.Instance.MngTracks.GetFirst();

        // Missing event or session gives an id of -1.
        EventId = ev?.Id ?? -1;
        SessionId = se?.Id ?? -1;

        // Throws if there is no session, even though the session id above allows for it.
        RaceType = se!.DurationType;

        // A distance race has no duration, so a large fixed duration stands in; likewise a time
        // race gets 10000 laps, so neither limit binds before the real one.
        RaceDuration = (se.DurationType == ISeDurationTypeEnum.Distance) ? 600000 : se.SessionDuration;
        RaceLapCount = (se.DurationType == ISeDurationTypeEnum.Duration) ? 10000 : se.SessionDistance;

        // Throws if there is no track.
        TrackLenght = tr.Length;
        TrackLapTime = tr.Laptime;

        DistanceIn = tr.DistanceIn;
        DistanceOut = tr.DistanceOut;
        RatioIn = tr.RatioIN;
        RatioOut = tr.RatioOUT;
        PitlaneSpeed = tr.PitlaneSpeed;
        PitlaneTime = tr.TimePitlane;
        PitLaneInTime = tr.TimeInPitlane;
        PitLaneOutTime = tr.TimeOutPitlane;
        DriveThroughLostTime = tr.DriveThroughLostTime;
        TimeTrackInRefCircuit = tr.TimeTrackInRefCircuit;
        TimeTrackOutRefCircuit = tr.TimeTrackOutRefCircuit;

        // Only a positive stored value is used; 0, negative or missing gives 10 laps. The fraction
        // is truncated, so 7.9 gives 7.
        LapsForTimeWindow = (int)(Core.ManagerCustomValues.Instance.GetCustomValue("LapsForTimeWindow")?.NumberValue > 0
        ? Core.ManagerCustomValues.Instance.GetCustomValue("LapsForTimeWindow")?.NumberValue ?? defaultLapsForTimeWindow
        : defaultLapsForTimeWindow);

        // Only a value in (0, 1] is used; anything else, including missing, gives 0.05, i.e. 5% of
        // the reference lap time.
        DeltaOfLapTimeRef = (Core.ManagerCustomValues.Instance.GetCustomValue("DeltaOfLapTimeRef")?.NumberValue > 0
            && Core.ManagerCustomValues.Instance.GetCustomValue("DeltaOfLapTimeRef")?.NumberValue <= 1
        ? Core.ManagerCustomValues.Instance.GetCustomValue("DeltaOfLapTimeRef")?.NumberValue ?? defaultPercentOfLapTimeRef
        : defaultPercentOfLapTimeRef);

        // Missing gives 0, so lap times get no fuel-weight correction.
        WeightEffect = Core.ManagerCustomValues.Instance.GetCustomValue("WeightEffect")?.NumberValue ?? 0;
    }

    public long EventId { get; private set; }
    public long SessionId { get; private set; }

    public double RaceDuration { get; private set; }

    public int RaceLapCount { get; private set; }

    /// <summary>
    /// Uses to determine lapstint & lapCount.
    /// </summary>
    public ISeDurationTypeEnum RaceType { get; private set; }

    public double RatioIn { get; private set; }
    public double RatioOut { get; private set; }

    /// <summary>
    /// From pit in lineto 90° turn <br/>
    /// In second
    /// </summary>
    public double PitLaneInTime { get; private set; }

    /// <summary>
    /// From 90° turn to pit out lin <br/>
    /// In second
    /// </summary>
    public double PitLaneOutTime { get; private set; }

    /// <summary>
    /// From pit in lineto pit out line <br/>
    /// In second
    /// </summary>
    public double PitlaneTime { get; private set; }

    /// <summary>
    /// In second
    /// </summary>
    public double DriveThroughLostTime { get; private set; }

    /// <summary>
    /// Meters
    /// </summary>
    public double TrackLenght { get; private set; }

    /// <summary>
    /// Meters
    /// </summary>
    public double DistanceIn { get; private set; }

    /// <summary>
    /// Meters
    /// </summary>
    public double DistanceOut { get; private set; }

    /// <summary>
    /// Milliseconds
    /// </summary>
    public double TrackLapTime { get; private set; }

    /// <summary>
    /// Km/h
    /// </summary>
    public double PitlaneSpeed { get; private set; }

    /// <summary>
    /// In second
    /// </summary>
    public double TimeTrackInRefCircuit { get; private set; }

    /// <summary>
    /// In second
    /// </summary>
    public double TimeTrackOutRefCircuit { get; private set; }





    /// <summary>
    /// Lap count use to computer time window of auto fuel stint lap count and tyres stints count
    /// </summary>
    public int LapsForTimeWindow { get; private set; }

    /// <summary>
    /// Percent between [0.0,1.0] allowed to cut reference lap time.
    /// </summary>
    public double DeltaOfLapTimeRef { get; private set; }

    /// <summary>
    /// Adding <b>WeightEffect</b> seconds to a lap per used fuel lap.
    /// </summary>
    /// <example>Lap n => Laptime = Laptime + (fuel used during lap = index in stint lap) * <b>WeightEffect</b> </example>
    /// <example>Lap 0 + WeightEffect * 0 => un-weighted lap time</example>
    /// <example>Lap 1 + WeightEffect * 1 => weighted lap time with 1 fuel lap used to do lap.</example>
    public double WeightEffect { get; private set; }
}
