/*
 * Plain SQLite row describing a company, keyed by an Id that comes with the data rather than being
 * auto-incremented; MaxLength caps the Name and Code columns.
 */
using SQLite;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class Company
    {
        [PrimaryKey]
        public int Id { get; set; }

        [MaxLength(200)]
        public string Name { get; set; }

        public int CountryId { get; set; }

        [MaxLength(50)]
        public string Code { get; set; }

        public int Level { get; set; }

        /// <summary>
        /// Nullable, so a company can be stored with no parent recorded.
        /// </summary>
        public int? ParentCompanyId { get; set; }

        public bool FleetCanBeAssigned { get; set; }

        public bool IsShareSurvey { get; set; }

        public bool IsDummy { get; set; }

        public int? NewTirePatternGroupId { get; set; }

        public int? RetreadPatternGroupId { get; set; }
    }
}
