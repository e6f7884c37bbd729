/*
 * Links a size id to a category byte and an active flag.
 */
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class SizeCategory
    {
        public int SizeId { get; set; }

        public byte Category { get; set; }

        public bool IsActive { get; set; }
    }
}
