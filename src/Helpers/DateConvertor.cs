using System;

namespace welbeTra.Core.Helpers
{
    /// <summary>
    /// The server's timestamps are milliseconds since the Unix epoch, in UTC.
    /// </summary>
    public static class DateConvertor
    {
        public static long GetCurrentTimeInUtc => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        /// <summary>
        /// A local or unspecified time is converted to UTC first.
        /// </summary>
        public static long DateTimeInUtcMilliseconds(this DateTime dateTime)
        {
            return new DateTimeOffset(dateTime.ToUniversalTime()).ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// The local time of a server timestamp.
        /// </summary>
        public static DateTime UnixTimeStampToDateTime(this long timestamp)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(timestamp).LocalDateTime;
        }
    }
}
