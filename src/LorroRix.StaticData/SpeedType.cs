/*
 * Numbered measurement points, each group in its own value band: Not_Defined is 0, V1 to V20 are 1
 * to 20, VMax is 50, A1 to A20 are 101 to 120, and start lines begin at 201.
 */
namespace LorroRix.StaticData
{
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
        VMax = 50,
        /// <summary>
        /// An is 100 plus n, so A12 is 112. This keeps the A points clear of the V band, which ends
        /// at VMax (50).
        /// </summary>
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

        /// <summary>
        /// Speeds at the start lines: StartLine n is 200 plus n.
        /// </summary>
        StartLine1 = 201,
        StartLine2 = 202,
        StartLine3 = 203,
        StartLine4 = 204,
    }
}
