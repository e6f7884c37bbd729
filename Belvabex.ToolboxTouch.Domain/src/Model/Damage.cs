/*
 * Bindable damage row whose numeric fields are exposed through ignored derived properties: a
 * combined display label, a DamageLevel cast from Level and a DamageLocation from the nullable
 * location id. IsSelected is also ignored by SQLite, so it exists only in memory.
 */
using Belvabex.ToolboxTouch.Domain.Enums;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class Damage : BindableBase
    {
        public int Id { get; set; }

        [MaxLength(200)]
        public string Name { get; set; }

        [Ignore]
        public string DisplayName
        {
            get
            {
                // Both parts must be present, e.g. Code "D1" and Name "Cut" give "D1 - Cut"; a
                // blank Code or Name yields null rather than a partial label.
                if (!string.IsNullOrWhiteSpace(Code) && !string.IsNullOrWhiteSpace(Name))
                {
                    return Code + " - " + Name;
                }
                else
                {
                    return null;
                }
            }
        }
        [MaxLength(20)]
        public string LanguageCode { get; set; }

        public byte Category { get; set; }

        [MaxLength(100)]
        public string Code { get; set; }

        public bool IsRegularWear { get; set; }

        public bool IncludeAsIrregularWearInTTMS { get; set; }

        public bool IsTTMSRemovalCause { get; set; }

        public byte Level { get; set; }

        public bool IsDeleted { get; set; }

        public byte? DamageLocationId { get; set; }

        [Ignore]
        public bool IsSelected { get; set; }

        [Ignore]
        public DamageLevel DamageLevel { get { return (DamageLevel)Level; } }

        [Ignore]
        public DamageLocation DamageLocation
        {
        get
            {
                // A missing location id maps to DamageLocation.Unknown instead of being cast.
                if (!DamageLocationId.HasValue)
                {
                    return DamageLocation.Unknown;
                }
                return (DamageLocation)DamageLocationId.Value;
            }

        }
    }
}
