using System;
using System.Globalization;

namespace Belvabex.ToolboxTouch.Domain.Helpers
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The value in Belvabex.ToolboxTouch.Domain.Data.Constants.DOWNLOAD_DATETIME_FORMAT, as the last-download value of a sync.
        /// </summary>
        public static string DateString(this DateTime dateTime)
        {
            return dateTime.ToString(Belvabex.ToolboxTouch.Domain.Data.Constants.DOWNLOAD_DATETIME_FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Midnight of the same day (year, month and day kept), with the same Kind.
        /// </summary>
        public static DateTime TrimDateToYMD(this DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 0, 0, 0, dateTime.Kind);
        }
    }
}
