using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Belvabex.ToolboxTouch.Domain.Attributes;

namespace Belvabex.ToolboxTouch.Domain.Helpers
{
    /// <summary>
    /// Reads the Description and Sort attributes of enum values and lists enum values.
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// The ResourceCode of the value's DescriptionAttribute, or the value's name without one.
        /// </summary>
        public static string GetResourceCode(this Enum value)
        {
            if (value == null)
                return null;

            return DescriptionCache.Get(value);
        }

        /// <summary>
        /// The Code of the value's DescriptionAttribute; null without one.
        /// </summary>
        public static string GetCode(this Enum value)
        {
            return GetDescription(value)?.Code;
        }

        /// <summary>
        /// The Abbreviation of the value's DescriptionAttribute; null without one.
        /// </summary>
        public static string GetAbbreviation(this Enum value)
        {
            return GetDescription(value)?.Abbreviation;
        }

        /// <summary>
        /// All values of the enum, in the order they are declared.
        /// </summary>
        public static T[] GetEnumArrayNoOrder<T>() where T : struct, Enum
        {
            return (T[])Enum.GetValues(typeof(T));
        }

        /// <summary>
        /// The values of the enum ordered by their SortAttribute. When some values carry a
        /// SortAttribute, values without one are not listed; otherwise all values are listed in
        /// declaration order.
        /// </summary>
        public static List<T> GetEnumArrayList<T>() where T : struct, Enum
        {
            var values = GetEnumArrayNoOrder<T>();
            if (values.Any(v => SortAttribute.GetSortOrder(v) != int.MaxValue))
                values = values.Where(v => SortAttribute.GetSortOrder(v) != int.MaxValue).ToArray();

            return values.OrderBy(v => SortAttribute.GetSortOrder(v)).ToList();
        }

        private static DescriptionAttribute GetDescription(Enum value)
        {
            if (value == null)
                return null;

            var field = value.GetType().GetTypeInfo().GetDeclaredField(value.ToString());
            return field?.GetCustomAttributes(typeof(DescriptionAttribute), false).Cast<DescriptionAttribute>().FirstOrDefault();
        }
    }
}
