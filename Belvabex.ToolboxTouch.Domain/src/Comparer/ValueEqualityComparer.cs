using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Comparer
{
    /// <summary>
    /// Matches items by Value using the StringComparison passed in.
    /// </summary>
    public class ValueEqualityComparer : IEqualityComparer<IHasValue>
    {
        private StringComparison stringComparison;

        public ValueEqualityComparer(StringComparison stringComparison)
        {
            this.stringComparison = stringComparison;
        }

        public bool Equals(IHasValue x, IHasValue y)
        {
            // Gives false when x or its Value is null.
            bool? result = x?.Value?.Equals(y.Value, stringComparison);
            return result.GetValueOrDefault();
        }

        public int GetHashCode(IHasValue obj)
        {
            return GetStringComparer().GetHashCode(obj.Value);
        }

        private StringComparer GetStringComparer()
        {
            switch (stringComparison)
            {
                case StringComparison.CurrentCulture: return StringComparer.CurrentCulture;
                case StringComparison.CurrentCultureIgnoreCase: return StringComparer.CurrentCultureIgnoreCase;
                case StringComparison.InvariantCulture: return StringComparer.InvariantCulture;
                case StringComparison.InvariantCultureIgnoreCase: return StringComparer.InvariantCultureIgnoreCase;
                case StringComparison.OrdinalIgnoreCase: return StringComparer.OrdinalIgnoreCase;
                default: return StringComparer.Ordinal;
            }
        }
    }
}
