namespace Fentevia.LikeableWeb.FeedService.Core.Helpers
{
    using System;
    using System.Linq;

    public class TimeConvertHelper
    {
        /// <summary>
        /// Kind is Unspecified: GMTUnixTimestampToLocalDateTime reads it as UTC, while
        /// DateTimeToGMTUnixTimestamp only subtracts it.
        /// </summary>
        private static readonly DateTime UnixStartDate = new DateTime(1970, 1, 1, 0, 0, 0, 0);

        public static DateTime GMTUnixTimestampToLocalDateTime(double gmtUnixTimestamp)
        {
            var dateTime = DateTime.SpecifyKind(UnixStartDate, DateTimeKind.Utc);
            // Seconds are added to the UTC epoch, and the result is then moved to the server's
            // local time.
            dateTime = dateTime.AddSeconds(gmtUnixTimestamp).ToLocalTime();
            return dateTime;
        }

        public static string DateTimeToGMTUnixTimestamp(DateTime dateTime)
        {
            //remove the milliseconds from datetime
            dateTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);
            var timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById("Central European Standard Time");
            var gmtDateTime = TimeZoneInfo.ConvertTimeToUtc(dateTime, timeZoneInfo);

            // Subtracting ignores Kind, so the Unspecified epoch works here as UTC midnight.
            return ((gmtDateTime - UnixStartDate).TotalSeconds).ToString();
        }
    }
}
