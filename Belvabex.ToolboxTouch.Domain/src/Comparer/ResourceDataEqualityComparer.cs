using Belvabex.ToolboxTouch.Domain.Model;
using System;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Comparer
{
    /// <summary>
    /// Use when resource key and culture code should both be the same
    /// </summary>
    public class ResourceDataEqualityComparer : IEqualityComparer<ResourceData>
    {
        public bool Equals(ResourceData x, ResourceData y)
        {
            // Culture code is trimmed before joining, so key "Save" with culture " en " compares
            // as "Saveen".
            var result = x?.ResourceKey + x?.CultureCode?.Trim() == y?.ResourceKey + y?.CultureCode?.Trim();
            return result;
        }

        public int GetHashCode(ResourceData obj)
        {
            // Hash uses the same trimmed key-plus-culture text as Equals.
            return (obj?.ResourceKey + obj?.CultureCode?.Trim()).GetHashCode();
        }
    }
}
