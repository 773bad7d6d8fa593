/*
 * Defines the string vocabulary of a text protocol: a two-character CR LF terminator, ten
 * upper-case command words, and the dot-separated channel names. The constants hold no state and
 * contain no logic, so every value is fixed at compile time.
 */
namespace LorroRix.DataStream.Impl.AlKamelV2
{
    public static class AlKamelV2MessageCodes
    {
        /// <summary>
        /// The terminator is two characters, carriage return then line feed. If only one of them is
        /// stripped when a message is split, the other stays at the end of the text and exact
        /// comparisons against the words below fail.
        /// </summary>
        public const string EOF = "\r\n";
        public const string LOGIN = "LOGIN";
        public const string JOIN = "JOIN";
        public const string LEAVE = "LEAVE";
        public const string PING = "PING";
        public const string ACK = "ACK";
        public const string JSON = "JSON";
        public const string ERROR = "ERROR";
        public const string CMD = "CMD";
        public const string REPLY = "REPLY";
        
        /// <summary>
        /// Channel names form dotted paths, and some are prefixes of others. A StartsWith test for
        /// "timing.analysis" is also true for "timing.analysis.laps", and one for "weather" is true
        /// for "weather.currentData", so matching has to be exact or check the longest name first.
        /// </summary>
        public const string ChannelTimingSessionInfo = "timing.session.info";
        public const string ChannelTimingSessionEntry = "timing.session.entry";
        public const string ChannelTimingSessionClasses = "timing.session.classes";
        public const string ChannelTimingSessionTrackInfo = "timing.session.track.info";
        public const string ChannelTimingSessionFlags = "timing.session.flags";
        public const string ChannelTimingSessionStatus = "timing.session.status";
        /// <summary>
        /// The last segment is camelCase ("trackLimits"), so an ordinal comparison must keep that
        /// capitalization.
        /// </summary>
        public const string ChannelTimingSessionTrackLimits = "timing.session.trackLimits";

        public const string ChannelTimingAnalysis = "timing.analysis";
        public const string ChannelTimingAnalysisLaps = "timing.analysis.laps";
        public const string ChannelTimingAnalysisPitIn = "timing.analysis.pitIn";
        public const string ChannelTimingAnalysisPitOut = "timing.analysis.pitOut";

        public const string ChannelTimingLiveEventsSector = "timing.liveEvents.sector";
        public const string ChannelTimingLiveEventsLoop = "timing.liveEvents.loop";
        public const string ChannelTimingLiveEventsFL = "timing.liveEvents.fl";
        public const string ChannelTimingLiveEventsFlag = "timing.liveEvents.flag";
        public const string ChannelTimingLiveEventsPitIn = "timing.liveEvents.pitIn";
        public const string ChannelTimingLiveEventsPitOut = "timing.liveEvents.pitOut";
        public const string ChannelTimingLiveEventsSection = "timing.liveEvents.section";
        public const string ChannelTimingLiveEventsTopSpeed = "timing.liveEvents.topSpeed";

        public const string ChannelRaceControl = "raceControl.messages";

        public const string ChannelWeather = "weather";
        public const string ChannelWeatherCurrentData = "weather.currentData";
        public const string ChannelWeatherSessionData = "weather.sessionData";

        /// <summary>
        /// "rgps" ends with "gps", so an EndsWith or Contains test for the gps channel also accepts
        /// the rgps one.
        /// </summary>
        public const string ChannelRGps = "rgps";
        public const string ChannelGps = "gps";
        public const string ChannelTelemEvent = "telemEvent";

        public const string ChannelX2Passing = "x2.passing";
    }
}
