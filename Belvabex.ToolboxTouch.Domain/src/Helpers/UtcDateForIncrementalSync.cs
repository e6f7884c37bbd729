using System;
using System.Globalization;

namespace Belvabex.ToolboxTouch.Domain.Helpers
{
    /// <summary>
    /// Date formats used when dates are sent to the server, put in reports or in file names.
    /// All use the invariant culture, so the text does not depend on the device language.
    /// </summary>
    public static class UtcDateForIncrementalSync
    {
        /// <summary>
        /// "yyyy-MM-dd HH:mm:ss.fff" (Belvabex.ToolboxTouch.Domain.Data.Constants.DOWNLOAD_DATETIME_FORMAT); the value is written
        /// as it is, without conversion between local time and UTC.
        /// </summary>
        public static string ToDateString(this DateTime dateTime)
        {
            return dateTime.ToString(Belvabex.ToolboxTouch.Domain.Data.Constants.DOWNLOAD_DATETIME_FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The date alone, "yyyy-MM-dd", for report requests.
        /// </summary>
        public static string ToReportDateString(this DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "yyyyMMdd_HHmmss": no characters that file systems reject.
        /// </summary>
        public static string ToFileNameString(this DateTime dateTime)
        {
            return dateTime.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture);
        }
    }
}
