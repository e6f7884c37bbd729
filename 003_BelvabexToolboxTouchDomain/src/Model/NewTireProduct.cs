using Belvabex.ToolboxTouch.Domain.Model.Interfaces;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// A new tyre product: size, brand and pattern, with the pattern's full name for display.
    /// </summary>
    public class NewTireProduct : Product, IHasId
    {
        public NewTireProduct()
        {
        }

        [MaxLength(200)]
        public string ConcatenatedPatternName { get; set; }
    }
}
