/*
 * Maps one damage marked on a scrapped inspection photo to a SQLite table.
 * ScrappedInspectionPhotoId refers to the parent photo and DamageId to the damage; both are
 * non-nullable, so an unset link is stored as 0.
 */
using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// A condition (damage) shown on a scrapped inspection photo.
    /// </summary>
    public class ScrappedInspectionPhotoCondition : ValidatableBindableBase, IHasId, IIsUpdated, IHasDeleteFlag
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int ScrappedInspectionPhotoId { get; set; }
        public int DamageId { get; set; }
        /// <summary>
        /// Uses the same delete, update and audit columns as the other scrapped inspection tables.
        /// </summary>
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
