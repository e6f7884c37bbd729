using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Belvabex.ToolboxTouch.Domain.Helpers
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The count items with the largest selected values (ties keep their original order).
        /// </summary>
        public static IEnumerable<T> TakeByLargestValue<T>(this IEnumerable<T> source, Func<T, double> valueSelector, int count)
        {
            if (source == null)
                return Enumerable.Empty<T>();

            return source.OrderByDescending(valueSelector).Take(count).ToList();
        }

        /// <summary>
        /// The number followed by a percent sign, e.g. 7.5 gives "7.5%" (no scaling by 100).
        /// </summary>
        public static string ToPercentageString(this double value)
        {
            return value.ToString("0.##", CultureInfo.CurrentCulture) + "%";
        }
    }
}
