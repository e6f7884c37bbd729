using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// A retread product the user asked to be added; it waits for approval. The names are kept as typed next to the ids chosen.
    /// </summary>
    public class RetreadProductPending : ValidatableBindableBase, IHasId, IIsUpdated
    {
        public RetreadProductPending()
        {
        }

        /// <summary>
        /// A new request under the id handed out for it, so photos and the session can refer to it before it is saved.
        /// </summary>
        public RetreadProductPending(int id)
        {
            Id = id;
        }

        [PrimaryKey]
        public int Id { get; set; }
        public int SizeId { get; set; }
        [MaxLength(100)]
        public string Size { get; set; }
        public int BrandId { get; set; }
        [MaxLength(100)]
        public string Brand { get; set; }
        public int PatternId { get; set; }
        [MaxLength(100)]
        public string Pattern { get; set; }
        [MaxLength(200)]
        public string ProductCategories { get; set; }
        [MaxLength(10)]
        public string SpeedSymbol { get; set; }
        public int LoadIndexSingle { get; set; }
        public int LoadIndexDual { get; set; }
        public decimal OTD { get; set; }
        [MaxLength(800)]
        public string Comment { get; set; }
        public bool IsUpdated { get; set; }
        [MaxLength(50)]
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        [MaxLength(50)]
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
    }
}
