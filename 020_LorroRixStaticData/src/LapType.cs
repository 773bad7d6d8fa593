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
        In_Out = 5
    }
}
