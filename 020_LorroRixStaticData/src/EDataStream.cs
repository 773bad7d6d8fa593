using System.ComponentModel;

namespace LorroRix.StaticData
{
    /// <summary>
    /// Description text names each timing protocol. Stored numbers must stay fixed.
    /// </summary>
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

        // Other names the configurations use for the same streams.
        none = Not_Defined,
        tsltiming = Tsl_Timing,
        TslTiming = Tsl_Timing,
        tsltiming_official = Tsl_Timing_Official,
        TslTimingOfficial = Tsl_Timing_Official,
        alkamelv2 = AlKamelV2,
        swisstiming = SwissTiming,

        // Names the stream factory uses.
        NULL = Not_Defined,
        TSL_TIMING = Tsl_Timing,
        TSL_TIMING_OFFICIAL = Tsl_Timing_Official,
        AL_KAMEL_V2 = AlKamelV2,
        SWISS_TIMING = SwissTiming,

        // Names the replayer and stream views use: no stream, the Swiss Timing files (full version
        // log plus entry list, or a folder of them) and the stream with no timing-server replayer.
        None = Not_Defined, Base = Not_Defined, Demo = Not_Defined,
        FullVersion = SwissTiming, LogAndEntry = SwissTiming, Directory = SwissTiming,
        LorroRixProtocol = Tsl_Timing
    }
}
