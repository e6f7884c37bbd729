using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Comparer
{
    /// <summary>
    /// Equals compares references, while the hash is taken from Id.
    /// </summary>
    public class IdEqualityComparer : IEqualityComparer<IHasId>
    {
        public bool Equals(IHasId x, IHasId y)
        {
            return ReferenceEquals(x, y);
        }

        public int GetHashCode(IHasId obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
