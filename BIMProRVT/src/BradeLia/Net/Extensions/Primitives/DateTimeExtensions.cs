using System;
using System.Globalization;

namespace BradeLia.Net.Extensions.Primitives
{
    /// <summary>
    /// Conversions between <see cref="DateTime"/> and the forms the web API uses: Unix seconds and
    /// "yyyy-MM-dd" text.
    /// </summary>
    public static class DateTimeExtensions
    {
        private const string ApiDateFormat = "yyyy-MM-dd";

        /// <summary>
        /// Seconds since 1970-01-01 UTC. A date of unspecified kind is taken as local time.
        /// </summary>
        public static int AsUnix(this DateTime dateTime)
        {
            return (int)new DateTimeOffset(dateTime.ToUniversalTime()).ToUnixTimeSeconds();
        }

        /// <summary>
        /// The local time of the given Unix seconds.
        /// </summary>
        public static DateTime AsDateTime(this int unixSeconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixSeconds).LocalDateTime;
        }

        public static string ToApiDateFormat(this DateTime dateTime)
        {
            return dateTime.ToString(ApiDateFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads "yyyy-MM-dd" text, or any other date text the invariant culture reads; the default
        /// date when the text is empty or not a date.
        /// </summary>
        public static DateTime FromApiDateFormat(this string value)
        {
            if (DateTime.TryParseExact(value, ApiDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                || DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return date;
            }

            return default;
        }
    }
}
