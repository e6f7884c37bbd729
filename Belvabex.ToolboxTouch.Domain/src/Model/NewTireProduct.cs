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

        // Columns the pattern queries select (MasterSqlLiteRepository.BrandLookups.cs).
        public string RubberCompound { get; set; }
        public byte StarRating { get; set; }
        public int PlyRating { get; set; }
        public int LoadIndexSingle { get; set; }
        public int LoadIndexDual { get; set; }
        public string SpeedSymbol { get; set; }
        public int TRACodeId { get; set; }
    }
}
