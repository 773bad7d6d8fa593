namespace Atom.Core
{
    /// <summary>
    /// Conversions between UTC and the local time of the application: the time zone offset of the
    /// current event when one is set, else the time zone of this machine.
    /// </summary>
    public static class DateTimeHelper
    {
        /// <summary>
        /// Offset to UTC of the local time; null means the machine's time zone.
        /// </summary>
        public static TimeSpan? LocalTimeOffset { get; set; }

        public static DateTime UtcToLocal(this DateTime utc)
        {
            return LocalTimeOffset.HasValue
                ? DateTime.SpecifyKind(utc + LocalTimeOffset.Value, DateTimeKind.Unspecified)
                : DateTime.SpecifyKind(utc, DateTimeKind.Utc).ToLocalTime();
        }

        public static DateTime LocalToUtc(this DateTime local)
        {
            return LocalTimeOffset.HasValue
                ? DateTime.SpecifyKind(local - LocalTimeOffset.Value, DateTimeKind.Utc)
                : DateTime.SpecifyKind(local, DateTimeKind.Local).ToUniversalTime();
        }

        /// <summary>
        /// A passing time in ms since 1970 UTC, shifted to local time (by the given offset, else the
        /// local one).
        /// </summary>
        public static long UtcToLocal(this long utcMilliseconds, TimeSpan? offset = null)
        {
            TimeSpan shift = offset ?? LocalTimeOffset
                             ?? TimeZoneInfo.Local.GetUtcOffset(DateTimeOffset.FromUnixTimeMilliseconds(utcMilliseconds).UtcDateTime);
            return utcMilliseconds + (long)shift.TotalMilliseconds;
        }

        /// <summary>
        /// "+hh:mm" / "-hh:mm" offset of the local time; empty when it is UTC.
        /// </summary>
        public static string GetLocalTimeOffset()
        {
            TimeSpan offset = LocalTimeOffset ?? TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);
            if (offset == TimeSpan.Zero)
                return string.Empty;
            return (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString(@"hh\:mm");
        }

        /// <summary>
        /// The offsets of the system time zones (current offset, or the standard one), each with the
        /// names of its zones.
        /// </summary>
        public static Dictionary<TimeSpan, string> GetTimeZones(bool currentOffset)
        {
            return TimeZoneInfo.GetSystemTimeZones()
                .GroupBy(z => currentOffset ? z.GetUtcOffset(DateTime.UtcNow) : z.BaseUtcOffset)
                .OrderBy(g => g.Key)
                .ToDictionary(g => g.Key, g => string.Join(", ", g.Select(z => z.DisplayName)));
        }

        public static bool IsBetween(DateTime value, DateTime start, DateTime end) => value >= start && value <= end;
    }
}
