using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Comparer
{
    /// <summary>
    /// Matches items by DisplayText using the StringComparison passed in.
    /// </summary>
    public class DisplayTextEqualityComparer : IEqualityComparer<IHasDisplayText>
    {
        private StringComparison stringComparison;

        public DisplayTextEqualityComparer(StringComparison stringComparison)
        {
            this.stringComparison = stringComparison;
        }

        public bool Equals(IHasDisplayText x, IHasDisplayText y)
        {
            // Gives false when x or its DisplayText is null.
            bool? result = x?.DisplayText?.Equals(y.DisplayText, stringComparison);
            return result.GetValueOrDefault();
        }

        public int GetHashCode(IHasDisplayText obj)
        {
            return GetStringComparer().GetHashCode(obj.DisplayText);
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
