using Belvabex.ToolboxTouch.Domain.Model;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Comparer
{
    /// <summary>
    /// Use when resource key should be the same but culture may not
    /// </summary>
    public class ResourceKeyEqualityComparer : IEqualityComparer<ResourceData>
    {
        public bool Equals(ResourceData x, ResourceData y)
        {
            // Culture is ignored, and two null keys count as equal.
            var result = x?.ResourceKey == y?.ResourceKey;
            return result;
        }

        public int GetHashCode(ResourceData obj)
        {
            // A null item or key hashes to one fixed value instead of throwing.
            return (obj?.ResourceKey?.GetHashCode() ?? $"{null}".GetHashCode());
        }
    }
}
