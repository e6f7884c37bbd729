using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Comparer
{
    /// <summary>
    /// Equals compares Id, and the hash is taken from Id.
    /// </summary>
    public class IdEqualityComparer : IEqualityComparer<IHasId>
    {
        public bool Equals(IHasId x, IHasId y)
        {
            return ReferenceEquals(x, y) || (x != null && y != null && object.Equals(x.Id, y.Id));
        }

        public int GetHashCode(IHasId obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
