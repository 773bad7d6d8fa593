namespace LorroRix.StaticData
{
    /// <summary>
    /// V1 to V20 are 1 to 20, VMax is 50, and A1 to A20 are 101 to 120. Each letter family keeps
    /// its own number block.
    /// </summary>
    public enum SpeedType
    {
        Not_Defined = 0,
        V1 = 1,
        V2 = 2,
        V3 = 3,
        V4 = 4,
        V5 = 5,
        V6 = 6,
        V7 = 7,
        V8 = 8,
        V9 = 9,
        V10 = 10,
        V11 = 11,
        V12 = 12,
        V13 = 13,
        V14 = 14,
        V15 = 15,
        V16 = 16,
        V17 = 17,
        V18 = 18,
        V19 = 19,
        V20 = 20,
        /// <summary>
        /// VMax sits alone at 50, outside both the V block and the A block.
        /// </summary>
        VMax = 50,
        A1 = 101,
        A2 = 102,
        A3 = 103,
        A4 = 104,
        A5 = 105,
        A6 = 106,
        A7 = 107,
        A8 = 108,
        A9 = 109,
        A10 = 110,
        A11 = 111,
        A12 = 112,
        A13 = 113,
        A14 = 114,
        A15 = 115,
        A16 = 116,
        A17 = 117,
        A18 = 118,
        A19 = 119,
        A20 = 120,

        // Names the data streams use for the same speeds.
        None = Not_Defined,
        NO_SPEED = Not_Defined,
        Speed1 = V1,
        BestTripSpeed = VMax,
        /// <summary>
        /// Speeds at the start lines: StartLine n is 200 plus n.
        /// </summary>
        StartLine1 = 201,
        StartLine2 = 202,
        StartLine3 = 203,
        StartLine4 = 204,
        // Names the views and graphs use for the speed points Vn and the top speed.
        Sector1 = V1, Sector2 = V2, Sector3 = V3, Sector4 = V4, Sector5 = V5, Sector6 = V6, Sector7 = V7, Sector8 = V8, Sector9 = V9, Sector10 = V10,
        Short1 = V1, Short2 = V2, Short3 = V3, Short4 = V4, Short5 = V5, Short6 = V6, Short7 = V7, Short8 = V8, Short9 = V9, Short10 = V10,
        SpeedInt1 = V1, SpeedInt2 = V2, SpeedInt3 = V3, SpeedInt4 = V4, SpeedInt5 = V5,
        Sector100 = VMax, Vmax = VMax, SpeedTrap = VMax
    }
}
