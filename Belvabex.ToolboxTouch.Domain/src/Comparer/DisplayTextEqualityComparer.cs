/*
 * Compares IHasDisplayText items by their DisplayText using the StringComparison given at
 * construction, so they can be matched or grouped in hash-based collections.
 */
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Comparer
{
    public class DisplayTextEqualityComparer : IEqualityComparer<IHasDisplayText>
    {
        private StringComparison stringComparison;

        public DisplayTextEqualityComparer(StringComparison stringComparison)
        {
            this.stringComparison = stringComparison;
        }

        public bool Equals(IHasDisplayText x, IHasDisplayText y)
        {
            // GetValueOrDefault turns a null x or null x.DisplayText into false, so two items
            // whose DisplayText are both null are not equal.
            bool? result = x?.DisplayText?.Equals(y.DisplayText, stringComparison);
            return result.GetValueOrDefault();
        }

        public int GetHashCode(IHasDisplayText obj)
        {
            // The StringComparer for the same comparison keeps hashes in line with Equals, so
            // under OrdinalIgnoreCase "ABC" and "abc" hash alike.
            return StringComparer.FromComparison(stringComparison).GetHashCode(obj.DisplayText);
        }
    }
}
