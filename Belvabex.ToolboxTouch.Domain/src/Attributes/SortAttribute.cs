using System;
using System.Linq;
using System.Reflection;

namespace Belvabex.ToolboxTouch.Domain.Attributes
{
    /// <summary>
    /// Display order of an enum value, independent of its numeric value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class SortAttribute : Attribute
    {
        public SortAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; }

        /// <summary>
        /// The Order of the value's SortAttribute; values without one (or unnamed values) sort
        /// last, with int.MaxValue.
        /// </summary>
        public static int GetSortOrder(Enum value)
        {
            if (value == null)
                return int.MaxValue;

            var field = value.GetType().GetTypeInfo().GetDeclaredField(value.ToString());
            var attribute = field?.GetCustomAttributes(typeof(SortAttribute), false).Cast<SortAttribute>().FirstOrDefault();
            return attribute?.Order ?? int.MaxValue;
        }
    }
}
