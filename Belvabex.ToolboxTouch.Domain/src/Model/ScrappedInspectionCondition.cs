using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// A further condition (damage) found on a scrapped tyre; Category tells which condition list it comes from.
    /// </summary>
    public class ScrappedInspectionCondition : ValidatableBindableBase, IHasId, IIsUpdated, IHasDeleteFlag
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int ScrappedInspectionId { get; set; }
        public int DamageId { get; set; }
        public int Category { get; set; }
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
