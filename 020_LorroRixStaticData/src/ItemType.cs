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

        // Names the database uses for the same items.
        Unknow = Not_Defined,
        RaceFinish = RaceFinished,
        CheckerBlack = CheckeredFlag,
        Slow = SlowZone,
        Stopped = RacePaused,
        VirtualSafetyCarStart = VirtualSafetyCar
    }
}
