/*
 * Compares IHasValue items by their Value string with the StringComparison chosen at construction,
 * for use in hash-based lookups and deduplication.
 */
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Comparer
{
    public class ValueEqualityComparer : IEqualityComparer<IHasValue>
    {
        private StringComparison stringComparison;

        public ValueEqualityComparer(StringComparison stringComparison)
        {
            this.stringComparison = stringComparison;
        }

        public bool Equals(IHasValue x, IHasValue y)
        {
            // A null x or null x.Value gives false, so even two null Values count as different.
            bool? result = x?.Value?.Equals(y.Value, stringComparison);
            return result.GetValueOrDefault();
        }

        public int GetHashCode(IHasValue obj)
        {
            // Hashing with the matching StringComparer keeps equal Values under that comparison on
            // the same hash.
            return StringComparer.FromComparison(stringComparison).GetHashCode(obj.Value);
        }
    }
}
