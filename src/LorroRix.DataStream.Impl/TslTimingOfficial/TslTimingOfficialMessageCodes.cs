/*
 * Defines the vocabulary of a TCP text protocol: a single carriage-return terminator, five
 * upper-case message words, three authentication names and a list of classification names. The
 * class holds only constants. Several names contain others: "Session" is inside "ActiveSession",
 * "Competitor" inside "ActiveCompetitor", and "Sector" starts "SectorTime". So only exact
 * comparisons keep them apart.
 */
namespace LorroRix.DataStream.Impl.TslTimingOfficial
{
    public static class TslTimingOfficialMessageCodes
    {
        /// <summary>
        /// The terminator is a lone carriage return, one character shorter than the CR LF pair used
        /// in the AlKamelV2 codes. Splitting this stream on line feeds would never find a boundary.
        /// </summary>
        public const string EOF = "\r";

        //Tcp Messages
        public const string DATA = "DATA";
        public const string GET = "GET";
        public const string SET = "SET";
        public const string LIVEBEGINSECTION = "LIVEBEGINSECTION";
        public const string CLIENTCONNECTED = "CLIENTCONNECTED";

        //Tcp Authentication Commands
        public const string AuthChallenge = "AuthChallenge";
        public const string ChallengeResponse = "ChallengeResponse";
        public const string AuthResult = "AuthResult";

        //Tcp Classification Commands
        public const string ActiveEvent = "ActiveEvent";
        public const string Session = "Session";
        public const string ActiveSession = "ActiveSession";
        public const string Competitor = "Competitor";
        public const string ActiveCompetitor = "ActiveCompetitor";
        public const string Flag = "Flag";
        public const string Grid = "Grid";
        public const string Inter = "Inter";
        public const string Lap = "Lap";
        /// <summary>
        /// "Ping" differs in case from the upper-case "PING" in the AlKamelV2 codes. The two are
        /// not interchangeable under ordinal comparison.
        /// </summary>
        public const string Ping = "Ping";
        public const string PitIn = "PitIn";
        public const string PitOut = "PitOut";
        public const string RCMsg = "RCMsg";
        public const string Result = "Result";
        public const string GroupResult = "GroupResult";
        /// <summary>
        /// A StartsWith test for "Sector" also accepts "SectorTime", so test the longer name first
        /// or compare exactly.
        /// </summary>
        public const string Sector = "Sector";
        public const string Weather = "Weather";
        public const string Options = "Options";
        public const string Subscribe = "Subscribe";
        public const string Driver = "Driver";
        public const string SectorTime = "SectorTime";
        public const string SpeedTrapSpeed = "SpeedTrapSpeed";
        public const string Class = "Class";
        public const string PitLoopSpeed = "PitLoopSpeed";
    }
}
