/*
 * Lists the method names for one timing source, split into two groups by the existing comments.
 * Names in the first group start with verbs such as get, send or register. Almost every name is
 * camelCase, and the values are compared as written, so their casing has to stay exact. The class
 * holds only constants, with no state or logic.
 */
namespace LorroRix.DataStream.Impl.TslTiming
{
    public static class TslTimingMessageCodes
    {
        //Tsl HTTP sender functions
        public const string GetSessionData = "getSessionData";
        public const string GetClasses = "getClasses";
        public const string GetClassification = "getClassification";
        public const string GetIntermediatesSpeeds = "getIntermediatesSpeeds";
        public const string GetIntermediatesTimes = "getIntermediatesTimes";
        public const string GetWeatherData = "getWeatherData";
        public const string GetCompetitor = "getCompetitor";
        public const string SendCurrentTrackingData = "sendCurrentTrackingData";
        /// <summary>
        /// Shares its casing style with its neighbours. A single changed letter would make the name
        /// compare unequal.
        /// </summary>
        public const string RegisterConnectionId = "registerConnectionId";

        //Tsl SignalR receiver functions
        public const string AddIntermediate = "addIntermediate";
        /// <summary>
        /// UpdateResult, UpdateSession, UpdateSector, UpdateClass and UpdateWeather differ only
        /// after the "update" prefix, so matching has to use the whole name.
        /// </summary>
        public const string UpdateResult = "updateResult";
        public const string ControlBroadcast = "controlBroadcast";
        public const string CompetitorPitOut = "competitorPitOut";
        public const string UpdatePoints = "updatePoints";
        public const string UpdateSession = "updateSession";
        public const string UpdateSector = "updateSector";
        /// <summary>
        /// Unlike every other value here, this one starts with a capital letter. Keep it as
        /// written, since lowering it gives a different string.
        /// </summary>
        public const string RemoveCompetitor = "RemoveCompetitor";
        public const string UpdateClass = "updateClass";
        public const string RemoveClass = "removeClass";
        public const string UpdateWeather = "updateWeather";
    }
}
