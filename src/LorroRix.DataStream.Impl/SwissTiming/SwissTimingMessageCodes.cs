/*
 * Holds fixed names for this data source. Four of them end in "_V_", so they serve as name
 * prefixes with more text appended rather than complete names. One includes the ".xml" extension.
 */
namespace LorroRix.DataStream.Impl.SwissTiming
{
    public static class SwissTimingMessageCodes
    {
        public const string TEAMINFOFILE = "TeamInfo.xml";
        public const string ENTRYLIST = "ENTRY_LIST_V_";
        /// <summary>
        /// "Entry" is the start of "ENTRY_LIST_V_" under a case-insensitive StartsWith, so such a
        /// test would accept both.
        /// </summary>
        public const string ENTRY = "Entry";
        public const string RESULTLIST = "RESULT_LIST_V_";

        public const string FULLVERSION = "FullVersion";
        /// <summary>
        /// "ChangesArchive" starts with "Changes", so a StartsWith test for CHANGES matches both.
        /// Check the longer name first.
        /// </summary>
        public const string CHANGESARCHIVE = "ChangesArchive";
        public const string CHANGES = "Changes";

        public const string EVENTLISTTOTAL = "EVENT_LIST_TOTAL_V_";
        public const string EVENTLISTUPDATE = "EVENT_LIST_UPDATE_V_";
    }
}
