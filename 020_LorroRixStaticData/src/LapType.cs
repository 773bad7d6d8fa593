namespace LorroRix.StaticData
{
    /// <summary>
    /// Numbers are explicit. Not_Defined is 0.
    /// </summary>
    public enum LapType
    {
        Not_Defined = 0,
        Normal = 1,
        In = 2,
        Out = 3,
        Out_In = 4,
        In_Out = 5,

        // Names the database uses for the same lap types.
        Unkwon = Not_Defined,
        Pit = Out,
        PitIn = In_Out,
        InOut = Out_In,

        // Names the data streams use for the same lap types.
        InLap = In,
        OutLap = Out,
        OUTLAP_INLAP = Out_In,
        OnTrack = Normal,

        // Lap kinds the statistics and exports name: first lap out, last lap, formation lap, grid
        // walk and the lap in progress.
        FirstOut = 6,
        Last = 7,
        FormationLap = 8,
        GridWalk = 9,
        InProgress = 10,
        // Names the stints and graphs use for the same lap types.
        NORMAL = Normal, Real = Normal, Full = Normal,
        IN = In, InPit = In, PitInLap = In,
        OUT = Out, PitOutLap = Out,
        INOUT = In_Out, PitInOutLap = In_Out,
        OUTIN = Out_In, InPitLaneOut = Out_In
    }
}
