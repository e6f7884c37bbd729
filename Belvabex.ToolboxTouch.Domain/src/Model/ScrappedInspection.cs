/*
 * Describes one scrapped tyre inspection both as a SQLite row and as an object for display. The
 * stored columns hold the tyre's identity, retread state, removal cause, four tread depths, DOT
 * week and year, service dates and distances, and audit fields. ScrappedInspectionGroupId
 * optionally ties the row to a ScrappedInspectionGroup, and photo rows point back through their
 * ScrappedInspectionId. After a load from the table, every Ignore property is null and must be
 * filled again by the reader.
 */
using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// Inspection of a scrapped tyre at a depot: the tyre, its removal cause (DamageId), tread depths, life and photos. Properties marked [Ignore] are not stored.
    /// </summary>
    public class ScrappedInspection : ValidatableBindableBase, IHasId, IIsUpdated, IHasDeleteFlag
    {
        [PrimaryKey]
        public int Id { get; set; }
        /// <summary>
        /// SurrogateId is a second, string identifier kept beside the integer key.
        /// </summary>
        [MaxLength(50)]
        public string SurrogateId { get; set; }
        public int? ScrappedInspectionGroupId { get; set; }
        public int FleetId { get; set; }
        public int FleetDepotId { get; set; }
        /// <summary>
        /// The date is kept twice, as a nullable DateTime and as a string; nothing here keeps the
        /// two in step.
        /// </summary>
        public DateTime? InspectionDateTime { get; set; }
        [MaxLength(50)]
        public string InspectionDate { get; set; }
        [MaxLength(50)]
        public string TireNumber { get; set; }
        [MaxLength(50)]
        public string SerialNumber { get; set; }
        public int? ScannerCodeId { get; set; }
        public bool AllowUnreadableId { get; set; }
        public int FleetNewTireId { get; set; }
        public int? FleetRetreadId { get; set; }
        /// <summary>
        /// These nullable booleans have three states: null is stored as SQL NULL and is distinct
        /// from false.
        /// </summary>
        public bool? IsRetread { get; set; }
        public bool? IsRegrooved { get; set; }
        public bool? IsRetreadable { get; set; }
        [MaxLength(50)]
        public string Casing { get; set; }
        public int? DamageId { get; set; }
        public int? OriginalDamageId { get; set; }
        [MaxLength(200)]
        public string Condition { get; set; }
        public int? Life { get; set; }
        /// <summary>
        /// RTD1 to RTD4 are separate nullable columns rather than a list, so each reading can be
        /// missing on its own.
        /// </summary>
        public double? RTD1 { get; set; }
        public double? RTD2 { get; set; }
        public double? RTD3 { get; set; }
        public double? RTD4 { get; set; }
        /// <summary>
        /// Neither DOT value is range-checked, so a week of 60 would be stored unchanged.
        /// </summary>
        public int? Dotweek { get; set; }
        public int? Dotyear { get; set; }
        public DateTime? FirstMountDate { get; set; }
        public DateTime? DemountDate { get; set; }
        public int? RemovalLifeDistance { get; set; }
        public int? RemovalLifeHours { get; set; }
        [MaxLength(800)]
        public string Comment { get; set; }
        [MaxLength(500)]
        public string ImagePath { get; set; }
        public bool IsPhotoAvailable { get; set; }
        [MaxLength(100)]
        public string DeviceId { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsUpdated { get; set; }
        [MaxLength(50)]
        public string CreatedBy { get; set; }
        /// <summary>
        /// The audit timestamps are non-nullable, so an unset one is stored as DateTime.MinValue.
        /// </summary>
        public DateTime CreatedDateTime { get; set; }
        [MaxLength(50)]
        public string LastUpdateBy { get; set; }
        public DateTime LastUpdateDateTime { get; set; }
        [Ignore]
        public string LastUpdateString { get; set; }
        [Ignore]
        public string ScrappedInspectionId { get; set; }
        [Ignore]
        public string FleetNewTireName { get; set; }
        [Ignore]
        public string FleetRetreadName { get; set; }
        [Ignore]
        public string DamageName { get; set; }
        [Ignore]
        public string DamageCode { get; set; }
        [Ignore]
        public string RemovalCause { get; set; }
        [Ignore]
        public string DateString { get; set; }
        [Ignore]
        public string IsRetreadableColor { get; set; }
        /// <summary>
        /// Because the child collections are Ignore properties, loading this row never loads its
        /// conditions or photos; they need their own queries.
        /// </summary>
        [Ignore]
        public IEnumerable<ScrappedInspectionCondition> ScrappedInspectionConditions { get; set; }
        [Ignore]
        public IEnumerable<ScrappedInspectionPhoto> ScrappedInspectionPhotos { get; set; }
    }
}
