namespace LorroRix.DataStream.Impl.TslTimingOfficial.DataModel
{
    /// <summary>
    /// Event details from the feed's ActiveEvent message.
    /// </summary>
    public class ActiveEvent
    {
        public long? ID { get; set; }
        /// <summary>
        /// Provider's numeric or alphanumeric ID of the event (string)
        /// </summary>
        public string EventID { get; set; }

        /// <summary>
        /// Name of the event
        /// </summary>
        public string EventName { get; set; }

        /// <summary>
        /// UTC timestamp of the start of the event
        /// </summary>
        public long? StartDate { get; set; }

        /// <summary>
        /// UTC timestame of the end of the event
        /// </summary>
        public long? EndDate { get; set; }

        /// <summary>
        /// Name of the venue where the event takes place
        /// </summary>
        public string Venue { get; set; }

        /// <summary>
        /// Number of milliseconds this System Timestamps are ahead of UTC time. (0 = UTC, positive for timezones ahead of UTC)
        /// </summary>
        public long? UTCOffset { get; set; }
    }
}
