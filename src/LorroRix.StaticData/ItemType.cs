using System.ComponentModel.DataAnnotations;

namespace LorroRix.StaticData
{
    /// <summary>
    /// Only TrackCondition and Brightness carry Display names. Do not reuse or renumber existing
    /// values.
    /// </summary>
    public enum ItemType
    {
        Not_Defined = 0,
        RaceStart = 1,
        RaceFinished = 2,
        RacePaused = 3,
        YellowFlag = 4,
        SafetyCar = 5,
        SlowZone = 6,
        FullCourseYellow = 7,
        RedFlag = 8,
        DryStart = 9,
        WetStart = 10,
        RainStart = 11,
        FullRainStart = 12,
        GreenFlag = 13,
        CheckeredFlag = 14,
        PendingSession = 15,
        ActiveSession = 16,
        [Display(Name = "Track Condition")]
        TrackCondition = 17,
        [Display(Name = "Brightness")]
        Brightness = 18,
        VirtualSafetyCar = 19,
        Code60 = 20,
        BlueFlag = 21,
        SlowDown = 22,
        Stop = 23,
        VirtualSafetyCarFinish = 24,
        Clear = 25,
        OvertakeIsAllowed = 26,


        // Race control states the feeds send that have no item of their own.
        RaceRestart = 27,
        White = 28,
        SafetyCarDeployed = 29,
        SafetyCarInThisLap = 30,
        SafetyCarEnding = 31,
        Finalclassification = 32,
        // Session status items: they tell the session runs, but carry no flag.
        LiveTimingSop = 33,
        Warmup = 34,
        VisualWarmup = 35,
        LeaderInactiv = 36,
        StatusOther = 37,
        SessionEndingOther = 38,
        ClassificationOther = 39,
        RecordingStatus = 40,
        DynamicRaceTiming = 41,
        Other = 42,
        // Items of one car, which do not touch the session time.
        CarEvent = 43,
        CarEnterPits = 44,
        CarLeavePits = 45,
        TrackInaccuracy = 46,
        // Items the user writes by hand (the view model names them Speed and PitIn), and the
        // threshold, pit stop and stint marks.
        RelativeTime = 47,
        Gap = 48,
        Threshold = 49,
        PitStop = 50,
        Stint = 51,
        // Flags shown by their own icon.
        FLAG_GENERAL_BLACK = 52,
        FLAG_GENERAL_MEATBALL = 53,
        CAR_INFO_SIC = 54,
        FLAG_TRACK_PENALTY = 55,
        FLAG_TRACK_RAIN = 56,
        FLAG_CAR_BLUE_FILLED = 57,
        // A car's retirement.
        Retired = 58,

    }
}
