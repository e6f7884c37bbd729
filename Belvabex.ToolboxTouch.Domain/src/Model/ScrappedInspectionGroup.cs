/*
 * Maps a group of scrapped inspections to a SQLite table, keyed by an integer Id with a string
 * SurrogateId beside it. ScrappedInspection rows point to it through their nullable
 * ScrappedInspectionGroupId.
 */
using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Scrapped inspections of one depot made on one date.
    /// </summary>
    public class ScrappedInspectionGroup : ValidatableBindableBase, IHasId, IIsUpdated, IHasDeleteFlag
    {
        [PrimaryKey]
        public int Id { get; set; }
        [MaxLength(50)]
        public string SurrogateId { get; set; }
        public int FleetDepotId { get; set; }
        /// <summary>
        /// Date is non-nullable, so an unset group date is stored as DateTime.MinValue.
        /// </summary>
        public DateTime Date { get; set; }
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
