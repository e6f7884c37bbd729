/*
 * Row shape for a cost charged against a tracked tire, stored through SQLite and derived from
 * ValidatableBindableBase.
 */
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using System;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    public class TrackedTireOtherCost : ValidatableBindableBase
    {
        public TrackedTireOtherCost()
        {
            // DateTime.Today gives the current local date at midnight, so a new cost starts dated
            // today with no time part.
            OtherCostDateTime = DateTime.Today;
        }

        [PrimaryKey]
        public int Id { get; set; }
        public int TrackedTireId { get; set; }
        public DateTime OtherCostDateTime { get; set; }

        /// <summary>
        /// The SQLite column for the description is capped at 500 characters.
        /// </summary>
        [MaxLength(500)]
        public string Description { get; set; }
        public double? Cost { get; set; }
        public int? CostCurrencyId { get; set; }
        public byte? ServiceType { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsUpdated { get; set; }

        [MaxLength(50)]
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        [MaxLength(50)]
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
    }
}
