/*
 * A stored snapshot of one past mount of a tracked tyre. It names the tyre, the vehicle, the
 * position code and the MountGUID. It holds two groups of readings: the fitment values (odometer
 * reading id, two tread depths, pressure, damage, comment and valve and cap flags) and the
 * matching last-inspection values. Fitment odometer id is required. Every last-inspection field is
 * nullable, so a mount with no later inspection can still be saved. IsRotation, the transaction id
 * and the sync and audit fields finish the row.
 */
using System;
using System.Collections.Generic;
using Belvabex.ToolboxTouch.Domain.Validation;
using SQLite;
using Belvabex.ToolboxTouch.Domain.Model.Interfaces;

namespace Belvabex.ToolboxTouch.Domain.Model
{
    /// <summary>
    /// History of one mount of a tracked tyre: its fitment and its last inspection, kept when the tyre is demounted or rotated.
    /// </summary>
    public class TrackedTireFitmentHistory : ValidatableBindableBase, IHasId, IIsUpdated, IHasDeleteFlag
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int TrackedTireId { get; set; }
        public int IndividualVehicleId { get; set; }
        [MaxLength(10)]
        public string MountingPositionCode { get; set; }
        [MaxLength(50)]
        public string MountGUID { get; set; }
        /// <summary>
        /// A plain int with no enum type here; the values it may take are set by the code that
        /// writes it.
        /// </summary>
        public int InspectionType { get; set; }
        /// <summary>
        /// Not nullable, so a history row always refers to a fitment odometer reading, even one of
        /// id 0 when none was set.
        /// </summary>
        public int FitmentOdometerReadingId { get; set; }
        public double? FitmentRtd1 { get; set; }
        public double? FitmentRtd2 { get; set; }
        public double? FitmentPressure { get; set; }
        public int? FitmentDamageId { get; set; }
        [MaxLength(800)]
        public string FitmentComment { get; set; }
        /// <summary>
        /// Part of the fitment group despite having no Fitment prefix. sqlite-net maps property
        /// names straight to column names, so renaming it renames the column.
        /// </summary>
        public bool? InaccessibleValve { get; set; }
        public bool? FitmentIsCapPresent { get; set; }
        public bool? FitmentIsExtValve { get; set; }
        public bool? FitmentIsExtValveReplace { get; set; }
        public bool? FitmentIsReplace { get; set; }
        /// <summary>
        /// Starts the last-inspection group. Each field in it mirrors a fitment field but is
        /// nullable, so empty means no later inspection was recorded.
        /// </summary>
        public int? LastInspectionOdometerReadingId { get; set; }
        public double? LastInspectionRtd1 { get; set; }
        public double? LastInspectionRtd2 { get; set; }
        public double? LastInspectionPressure { get; set; }
        public int? LastInspectionDamageId { get; set; }
        [MaxLength(800)]
        public string LastInspectionComment { get; set; }
        public bool? LastInspectionInaccessibleValve { get; set; }
        public bool? LastInspectionIsCapPresent { get; set; }
        public bool? LastInspectionIsExtValve { get; set; }
        public bool? LastInspectionIsExtValveReplace { get; set; }
        public bool? LastInspectionIsReplace { get; set; }
        public int? TireTemperature { get; set; }
        [MaxLength(50)]
        public string UniqueTransactionId { get; set; }
        /// <summary>
        /// Kept on the row so a move between positions can be told apart from a demount when the
        /// history is read.
        /// </summary>
        public bool IsRotation { get; set; }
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
