using System.Globalization;
using Newtonsoft.Json;

namespace Atom.Core
{
    /// <summary>
    /// Conversions of times (Unix epoch, milliseconds, formatted durations) and JSON.
    /// </summary>
    public static class AtomConverter
    {
        public static readonly DateTime EpochDateTimeStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC; a date of unspecified kind counts as UTC.
        /// </summary>
        public static long ConvertDateTimeToLongUnixEpochMilliseconde(this DateTime date)
        {
            DateTime utc = date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : DateTime.SpecifyKind(date, DateTimeKind.Utc);
            return (long)(utc - EpochDateTimeStart).TotalMilliseconds;
        }

        /// <summary>
        /// Date of a Unix time stamp in seconds, in UTC (or converted to local time).
        /// </summary>
        public static DateTime UnixTimeStampToDateTime(double unixTimeStamp, bool toLocalTime = false)
        {
            DateTime utc = EpochDateTimeStart.AddSeconds(unixTimeStamp);
            return toLocalTime ? utc.ToLocalTime() : utc;
        }

        public static DateTime UnixTimeStampToDateTime(this long unixTimeStamp) => UnixTimeStampToDateTime((double)unixTimeStamp);

        /// <summary>
        /// A duration in ms; values beyond the TimeSpan range (such as double.MaxValue for "none")
        /// give TimeSpan.MaxValue / MinValue, NaN gives zero.
        /// </summary>
        public static TimeSpan DoubleMsToTimeSpan(this double milliseconds)
        {
            if (double.IsNaN(milliseconds))
                return TimeSpan.Zero;
            if (milliseconds >= TimeSpan.MaxValue.TotalMilliseconds)
                return TimeSpan.MaxValue;
            if (milliseconds <= TimeSpan.MinValue.TotalMilliseconds)
                return TimeSpan.MinValue;
            return TimeSpan.FromMilliseconds(milliseconds);
        }

        /// <summary>
        /// Formats a duration given in ms (or seconds) as text; see TimeSpanToString. Empty when the
        /// value is not a number.
        /// </summary>
        public static string DoubleToFormatedTimespan(this object value, bool isValueInSeconds = false, bool hideFrontZero = false,
            string zeroDisplayFormat = null, bool hideMilliseconds = false)
        {
            double? d = ToDoubleNullable(value);
            if (d == null || double.IsNaN(d.Value) || double.IsInfinity(d.Value) || Math.Abs(d.Value) >= double.MaxValue / 2)
                return string.Empty;
            TimeSpan ts = isValueInSeconds ? TimeSpan.FromSeconds(d.Value) : DoubleMsToTimeSpan(d.Value);
            return TimeSpanToString(ts, hideFrontZero, zeroDisplayFormat, hideMilliseconds);
        }

        /// <summary>
        /// "hh:mm:ss.fff" (negative with a leading '-'); hideFrontZero drops the leading zero hours
        /// and minutes ("1:23.456"), hideMilliseconds drops ".fff", a zero duration shows
        /// zeroDisplayFormat when one is given.
        /// </summary>
        public static string TimeSpanToString(TimeSpan? value, bool hideFrontZero = false, string zeroDisplayFormat = null, bool hideMilliseconds = false)
        {
            if (value == null)
                return string.Empty;
            TimeSpan ts = value.Value;
            if (ts == TimeSpan.Zero && zeroDisplayFormat != null)
                return zeroDisplayFormat;

            string sign = ts < TimeSpan.Zero ? "-" : string.Empty;
            ts = ts.Duration();
            long hours = (long)ts.TotalHours;
            string ms = hideMilliseconds ? string.Empty : "." + ts.Milliseconds.ToString("000", CultureInfo.InvariantCulture);
            string text;
            if (!hideFrontZero)
                text = $"{hours:00}:{ts.Minutes:00}:{ts.Seconds:00}";
            else if (hours > 0)
                text = $"{hours}:{ts.Minutes:00}:{ts.Seconds:00}";
            else if (ts.Minutes > 0)
                text = $"{ts.Minutes}:{ts.Seconds:00}";
            else
                text = ts.Seconds.ToString(CultureInfo.InvariantCulture);
            return sign + text + ms;
        }

        /// <summary>
        /// Formats a duration with a date-like pattern ("hh\:mm\:ss", "HH:mm", "mm:ss.ff", "d\:hh\:mm\:ss")
        /// whose hours may exceed 24 (they are the total hours unless the pattern shows days).
        /// </summary>
        public static string TimeSpan24ToString(TimeSpan value, string format, bool showNegativeSign = true)
        {
            string sign = value < TimeSpan.Zero && showNegativeSign ? "-" : string.Empty;
            TimeSpan ts = value.Duration();
            bool hasDays = format.Contains('d');
            long days = hasDays ? ts.Days : 0;
            long hours = hasDays ? ts.Hours : (long)ts.TotalHours;
            bool hasHours = format.Contains('h') || format.Contains('H');
            TimeSpan rest = ts - TimeSpan.FromDays(days) - (hasHours ? TimeSpan.FromHours(hours) : TimeSpan.Zero);

            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < format.Length; i++)
            {
                char c = format[i];
                if (c == '\\' && i + 1 < format.Length)
                {
                    sb.Append(c).Append(format[++i]);
                }
                else if (c == 'd' || c == 'h' || c == 'H')
                {
                    int n = 1;
                    while (i + 1 < format.Length && format[i + 1] == c) { n++; i++; }
                    sb.Append('\'').Append((c == 'd' ? days : hours).ToString(new string('0', n), CultureInfo.InvariantCulture)).Append('\'');
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sign + new DateTime(Math.Max(0, rest.Ticks)).ToString(sb.ToString(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads "[-]h:mm[:ss[.fff]]" where the hours may exceed 24.
        /// </summary>
        public static TimeSpan ToTimeSpan24(string text)
        {
            string s = (text ?? string.Empty).Trim();
            bool negative = s.StartsWith('-');
            string[] parts = s.TrimStart('-').Split(':');
            double total = 0;
            for (int i = 0; i < parts.Length && i < 3; i++)
                total += double.Parse(string.IsNullOrWhiteSpace(parts[i]) ? "0" : parts[i], CultureInfo.InvariantCulture) * Math.Pow(60, 2 - i);
            TimeSpan ts = TimeSpan.FromSeconds(total);
            return negative ? ts.Negate() : ts;
        }

        public static TimeSpan? ToTimeSpan(double? seconds) => seconds.HasValue ? TimeSpan.FromSeconds(seconds.Value) : null;

        /// <summary>
        /// An edited value (TimeSpan, date, text or number of seconds) as a duration; null when empty.
        /// </summary>
        public static TimeSpan? ToTimeSpanNullable(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case TimeSpan ts:
                    return ts;
                case DateTime dt:
                    return dt.TimeOfDay;
                case string s:
                    return string.IsNullOrWhiteSpace(s) ? null : ToTimeSpan24(s);
                default:
                    return TimeSpan.FromSeconds(Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
        }

        public static double? ToDoubleNullable(object value)
        {
            if (value == null || value is string s && string.IsNullOrWhiteSpace(s))
                return null;
            try
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string ObjectToJson(object value) => JsonConvert.SerializeObject(value);

        public static T JsonToObject<T>(string json) => string.IsNullOrEmpty(json) ? default : JsonConvert.DeserializeObject<T>(json);
    }
}
