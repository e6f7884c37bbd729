/*
 * Damage list copied from a given sequence and tagged with an optional byte DamageGroupId.
 */
using System.Collections.Generic;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class DamageGroup : List<Damage>
    {
        public DamageGroup(IEnumerable<Damage> collection) : base(collection)
        {
        }

        public byte? DamageGroupId { get; set; }
    }
}
