/*
 * Pairs a tire pattern id with a category byte; it has no key or binding base.
 */
namespace Belvabex.ToolboxTouch.Domain.Model
{
    public  class NewTirePatternCategory
    {
        public int NewTirePatternId { get; set; }
        public byte Category { get; set; }
    }
}
