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



        // Lap kinds the statistics and exports name: first lap out, last lap, formation lap, grid
        // walk and the lap in progress.
        FirstOut = 6,
        Last = 7,
        FormationLap = 8,
        GridWalk = 9,
        InProgress = 10,
    }
}
