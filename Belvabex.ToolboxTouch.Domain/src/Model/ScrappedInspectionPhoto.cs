/*
 * Maps one photo of a scrapped inspection to a SQLite table; ScrappedInspectionId refers to the
 * parent ScrappedInspection Id. The photo's conditions sit in an Ignore collection that is never
 * stored with the row.
 */
using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// A photo of a scrapped inspection, with the conditions it shows.
    /// </summary>
    public class ScrappedInspectionPhoto : ValidatableBindableBase, IHasId, IIsUpdated, IHasDeleteFlag
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int ScrappedInspectionId { get; set; }
        [MaxLength(50)]
        public string SurrogateId { get; set; }
        [MaxLength(500)]
        public string PhotoPath { get; set; }
        /// <summary>
        /// This flag is separate from IsUpdated; setting one does not set the other here.
        /// </summary>
        public bool IsPhotoPathUpdated { get; set; }
        public bool UseOnReport { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsUpdated { get; set; }
        [MaxLength(50)]
        public string CreatedBy { get; set; }
        public DateTime CreatedDateTime { get; set; }
        [MaxLength(50)]
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        /// <summary>
        /// Typed as IReadOnlyCollection, so consumers can read and count conditions but cannot add
        /// to them through this property.
        /// </summary>
        [Ignore]
        public IReadOnlyCollection<ScrappedInspectionPhotoCondition> ScrappedInspectionPhotoConditions { get; set; }
    }
}
