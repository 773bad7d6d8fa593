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
        OnTrack = Normal
    }
}
