/*
 * Timing data sources a stream can read from. Each has a Description with a readable name, and
 * Not_Defined (0) is the default value.
 */
using System.ComponentModel;

namespace LorroRix.StaticData
{
    public enum EDataStream
    {
        [Description("Not defined")]
        Not_Defined = 0,
        [Description("TSL Timing (web scraping)")]
        Tsl_Timing = 1,
        [Description("Alkamel Timing AKS V2 Protocol")]
        AlKamelV2 = 2,
        [Description("Swiss Timing Protocol")]
        SwissTiming = 3,
        [Description("TSL Timing official feed")]
        Tsl_Timing_Official = 4,



    }
}
